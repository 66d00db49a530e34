/*
 * Holds enums for master tables, count columns, an access right, a cache name and HTML attribute
 * values.
 */
namespace FT.GenericBL
{
    public class EnumUtility
    {
        /// <summary>
        /// CacheManager casts a number to this enum and queries the table whose name matches the
        /// member's name.
        /// </summary>
        public enum MFMasterTables { MFExchangeMaster = 1 }
        public enum Max { sysProfCount, ProfCount }
    }

    public class EnumAccessRights
    {
        public enum AccessRights { CAN_CONFIGURE_SYSTEMMFPROFILES = 1 }
    }

    public class ConstEnum
    {
        public class EnumConstContainer
        {
            public enum CacheName { MFExchangeMaster }

            public class HTMLType
            {
                public enum HTMLAttribute { display, none, noDisplay }
            }
        }
    }
}
