/*
 * Two tooltip content choices; UseSelfContent is zero and so the default.
 */
namespace DriverEasyWPF.Models
{
    public enum ToolTipType
    {
        UseSelfContent,
        UseParentContent
    }
}
