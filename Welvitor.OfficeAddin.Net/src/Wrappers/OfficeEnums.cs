/*
 * OfficeVersion values are Office major version numbers, with 13 absent and -1 for unknown;
 * ResultIsSelectedText has Unknown as zero, its default value.
 */
namespace Welvitor.OfficeAddin.Net.Wrappers
{
    public enum OfficeVersion
    {
        Unknown = -1,
        OfficeXP = 10,
        Office2003 = 11,
        Office2007 = 12,
        Office2010 = 14,
        Office2013 = 15,
        Office11 = Office2003,
        Office12 = Office2007,
        Office14 = Office2010
    }

    public enum ResultIsSelectedText
    {
        Unknown = 0,
        NotSupported = 1,
        NoSelection = 2,
        ExistsSelection = 3
    }
}
