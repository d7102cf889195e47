using JYDbUtility;

namespace JYDAL
{
    /// <summary>
    /// 设备配置表 查询与更新
    /// </summary>
    public class sys_EquipConfigServices
    {
    }
}
