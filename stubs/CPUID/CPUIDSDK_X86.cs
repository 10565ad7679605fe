// Stand-in for the 32-bit edition of the vendor's hardware-information SDK (see CPUIDSDK.cs): the
// same members, with the same "undefined" answers.
namespace DriverEasyWPF.Utils.CPUID
{
    public class CPUIDSDK_X86 : CPUIDSDK
    {
    }
}
