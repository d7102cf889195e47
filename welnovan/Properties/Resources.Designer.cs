namespace welnovan.Properties
{
    /// <summary>
    /// 强类型资源类，对应Resources.resx
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("welnovan.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// 版本文件地址
        /// </summary>
        internal static string Configxml
        {
            get { return ResourceManager.GetString("Configxml"); }
        }
    }
}
