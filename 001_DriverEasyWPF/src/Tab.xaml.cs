namespace DriverEasyWPF {
    using System.Windows;
    
    
    /// <summary>
    /// MainWindowHandler
    /// </summary>
    public class MainWindowHandler : ResourceDictionary {
    }
}
