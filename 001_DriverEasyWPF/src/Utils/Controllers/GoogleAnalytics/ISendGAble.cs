namespace DriverEasyWPF.Utils.Controllers.GoogleAnalytics
{
    /// <summary>
    /// Marks a control whose name is reported to analytics; an unnamed child reports under the name
    /// of its nearest ISendGAble parent.
    /// </summary>
    public interface ISendGAble
    {
    }
}
