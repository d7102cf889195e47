/*
 * Holds one typed SQL parameter; DbUtility adds the @ prefix when binding, so paramName is given
 * without it.
 */
using System.Data;

namespace JYDbUtility
{
    /// <summary>
    /// SQL参数，以@paramName绑定
    /// </summary>
    public class CDbInParam
    {
        public DbType dbType;
        public object value;
        public string paramName;

        public CDbInParam(DbType dbType, object value, string paramName)
        {
            this.dbType = dbType;
            this.value = value;
            this.paramName = paramName;
        }
    }
}
