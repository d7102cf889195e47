/*
 * Declares five parameterless delegate types and one static field of each, so one part of the
 * program can register a callback for tree, info, DO, DI or AI refreshes and another can invoke
 * it.
 */
namespace JYAppConfig
{
    public static class CJYDelegateThread
    {
        //定义同步delegate
        public delegate void EquipTreeDelegate();
        public delegate void EquipInfoDelegate();
        public delegate void EquipDODelegate();
        public delegate void EquipDIDelegate();
        public delegate void EquipAIDelegate();

        /// <summary>
        /// These fields start null, so invoking one before it is assigned throws
        /// NullReferenceException; += can attach several handlers.
        /// </summary>
        public static EquipTreeDelegate EquipTreeThread;
        public static EquipInfoDelegate EquipInfoThread;
        public static EquipDODelegate EquipDOThread;
        public static EquipDIDelegate EquipDIThread;
        public static EquipAIDelegate EquipAIThread;
        
    }
}
