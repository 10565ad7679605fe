/*
 * Two restore page kinds; FirstPage is zero and so the default.
 */
namespace DriverEasyWPF.Models
{
    public enum RestorePageType
    {
        FirstPage,
        TreeViewPage
    }
}
