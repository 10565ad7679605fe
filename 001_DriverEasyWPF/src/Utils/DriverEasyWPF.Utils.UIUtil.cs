/*
 * Static helpers for the WPF client that open web addresses with a fallback browser, build version
 * strings from the executing assembly and keep version and first-install time under one
 * current-user registry subkey. The restart helpers ask the user first, persist download or
 * settings state, launch the same executable elevated and kill the current process only if that
 * launch succeeded. Tree-walk helpers climb the visual or logical tree to the nearest ISendGAble
 * ancestor, and get_ISendGAble_parent_name reads that ancestor's Name. Registry failures are not
 * rethrown but are passed to ExceptionAnalytics with the four-part version.
 */
using DriverEasyWPF.Utils.Controllers.GoogleAnalytics;
using DriverEasyWPF.ViewModels;
using DriverEasyWPF.Views;
using Belrario.Driver.Core;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Download;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Util;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DriverEasyWPF.Utils
{
	public class UIUtil
	{
        /// <summary>
        /// Value returned by GetProductName.
        /// </summary>
        private const string FINDDOG = "Driver Easy";

		/// <summary>
		/// Tries the default shell handler for the address first; if that throws, it retries with
		/// IEXPLORE.EXE, and a second failure is swallowed, so the caller gets no exception.
		/// </summary>
		public static void OpenWebPage(string webPage)
		{
			try
			{
				Process.Start(webPage);
			}
			catch (Exception)
			{
				try
				{
					Process.Start("IEXPLORE.EXE", webPage);
				}
				catch (Exception)
				{
				}
			}
		}

		#region 获取带语言和版本参数的网址
		public static void open_web_page_with_language(string web_page)
		{
			// web_page is a format string: {0} receives the current language name, {1}
			// completed_full_version and {2} the installer id, so a template ending
			// "?lang={0}&v={1}&id={2}" has all three filled before launch, with the same fallback
			// as OpenWebPage.
			web_page = string.Format(web_page, Language.GetInstance().CurLangName, completed_full_version, PartnerConfig.installer_id);

			try
			{
				Process.Start(web_page);
			}
			catch (Exception)
			{
				try
				{
					Process.Start("IEXPLORE.EXE", web_page);
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion

		/// <summary>
		/// 获取正在执行程序集的名称
		/// </summary>
		/// <returns>返回包含程序集名称的 AssemblyName 对象</returns>
		public static AssemblyName GetAssemblyName()
		{
			return Assembly.GetExecutingAssembly().GetName();
		}

		/// <summary>
		/// 获取版本号
		/// </summary>
		/// <returns>返回版本</returns>
		public static Version GetEdition()
		{
			return GetAssemblyName().Version;
		}

		public static string GetFormatVersion()
		{
			Version edition = GetEdition();
			// For assembly version 5.6.1.1234 this yields "v5.6.1"; the revision part is dropped.
			string strOutput = string.Format("v{0}.{1}.{2}", edition.Major, edition.Minor, edition.Build);
			return strOutput;
		}

		/// <summary>
		/// 获取无"v"前缀的版本号
		/// </summary>
		/// <returns>返回版本</returns>
		public static string GetSimpleFormatVersion()
		{
			Version edition = GetEdition();
			string strOutput = string.Format("{0}.{1}.{2}", edition.Major, edition.Minor, edition.Build);
			return strOutput;
		}

		public static string GetFormatVersionForStartup()
		{
			Version version = GetEdition();
			// Unlike the two formatted variants, this keeps every component, e.g. "5.6.1.1234"; it
			// is also the version sent with exception reports.
			return version.ToString();
		}

		public static string completed_full_version
		{
			get
			{
				string version = GetFormatVersionForStartup();
				// The four-part version goes through License.get_completed_version, and that
				// result is what the registry and the web-page parameters receive.
				return Belrario.Driver.Core.Register.License.GetInstance().get_completed_version(version);
			}
		}

		/// <summary>
		/// 保存当前版本到注册表中
		/// </summary>
		public static void save_version_in_registry()
		{
			try
			{
				string version = completed_full_version;

				string subkey = @"Software\Microsoft\Windows\CurrentVersion\DriverEasy\";
				string name = "version";
				RegistryKey key_root = Registry.CurrentUser;
				RegistryKey key_version = key_root.OpenSubKey(subkey, true);
				// The version is written only while creating the subkey; when the subkey already
				// exists nothing is written, so the stored value stays as first recorded.
				if (key_version == null)
				{
					key_version = key_root.CreateSubKey(subkey, RegistryKeyPermissionCheck.ReadWriteSubTree);
					key_version.SetValue(name, version);
				}
			}
			catch (Exception ex)
			{
				GoogleAnalytics.ExceptionAnalytics(GetFormatVersionForStartup(), Utility.get_inner_excetion_message(ex), 0);
			}
		}

		/// <summary>
		/// 保存install时的时间到注册表中
		/// </summary>
		public static void save_install_timing_in_registry()
		{
			try
			{
				// Local time in a sortable 24-hour format; install_timing_from_registry returns
				// this string unchanged.
				string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				string subkey = @"Software\Microsoft\Windows\CurrentVersion\DriverEasy\";
				string name = "install_time";
				RegistryKey key_root = Registry.CurrentUser;
				RegistryKey key_version = key_root.OpenSubKey(subkey, true);
				if (key_version == null)
				{
					key_version = key_root.CreateSubKey(subkey, RegistryKeyPermissionCheck.ReadWriteSubTree);
					key_version.SetValue(name, time);
				}
				else
				{
					// The value is added only if absent, so later calls leave the first recorded
					// time in place.
					if (!key_version.GetValueNames().Contains(name))
					{
						//只有install的时候才记录时间
						key_version.SetValue(name, time);
					}
				}
			}
			catch (Exception ex)
			{
				GoogleAnalytics.ExceptionAnalytics(GetFormatVersionForStartup(), Utility.get_inner_excetion_message(ex), 0);
			}
		}

		/// <summary>
		/// install时的时间从注册表中获取
		/// </summary>
		public static string install_timing_from_registry
		{
			get
			{
				string time = string.Empty;
				try
				{
					string subkey = @"Software\Microsoft\Windows\CurrentVersion\DriverEasy\";
					string name = "install_time";
					RegistryKey key_root = Registry.CurrentUser;
					RegistryKey key_version = key_root.OpenSubKey(subkey, true);
					if (key_version != null)
					{
						// When the key exists but the value does not, GetValue returns null and
						// ToString throws; the catch reports this, and the property returns an
						// empty string, just as it does when the key is missing.
						time = key_version.GetValue(name).ToString();
					}
				}
				catch (Exception ex)
				{
					GoogleAnalytics.ExceptionAnalytics(GetFormatVersionForStartup(), Utility.get_inner_excetion_message(ex), 0);
				}
				return time;
			}
		}

		/// <summary>
		/// 获取产品名称
		/// </summary>
		/// <returns>返回产品名称字符串</returns>
		public static string GetProductName()
		{
            return FINDDOG;
		}

		
		public static void SetAlignment()
		{
			// True means pop-up menus are right-aligned to their menu item. The private static
			// field cached behind the property is overwritten by reflection, so menus in this
			// process use left alignment; if that field name were not found, GetField would return
			// null and SetValue would throw.
			if (SystemParameters.MenuDropAlignment)
			{
				Type t = typeof(SystemParameters);
				var field = t.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
				field.SetValue(null, false);

				//刷下菜单
				bool a = SystemParameters.MenuDropAlignment;
			}
		}

		/// <summary>
		/// 设置全局的字体。forms中默认支持
		/// </summary>
		public static void SetGlobalFontStyle()
		{
			// Makes Tahoma the default FontFamily for Label, TextElement and TextBlock, used by
			// any such element that sets no font of its own; OverrideMetadata may be called only
			// once per type, so a second call throws.
			Label.FontFamilyProperty.OverrideMetadata(typeof(Label),
				new FrameworkPropertyMetadata(new FontFamily("Tahoma")));

			//这个主要是影响tooltip的字体
			TextElement.FontFamilyProperty.OverrideMetadata(typeof(TextElement),
					new FrameworkPropertyMetadata(new FontFamily("Tahoma")));

			TextBlock.FontFamilyProperty.OverrideMetadata(typeof(TextBlock),
				new FrameworkPropertyMetadata(new FontFamily("Tahoma")));
		}

		public static void PlayPrompt()
		{
		}

		/// <summary>
		/// 请求管理员权限并重启程序
		/// </summary>
		/// <param name="owner">提示框的所属窗口</param>
		public static bool AdministratorRestart(Window owner, BusyDecorator busyr, string arguments)
		{
			bool resumeExecuting = false; bool isSelfRestart = false;
			// Shows a decorated confirmation over owner using busyr; any result other than OK
			// returns false with nothing saved or launched.
			CMessageBoxResult r = CMessageBox.ShowDecorator(Language.GetInstance().GetInfoByKey("NeedProvideAdminPerform"), Language.GetInstance().GetInfoByKey("ContinueComplete"), "AccessDenied", CMessageBoxButton.ContinueAdmNo, CMessageBoxImage.None, CMessageBoxDefaultButton.Continue, owner, busyr, new int[] { 18 }, new bool[0]);

			if (r.Equals(CMessageBoxResult.OK))
			{
				// The download list is saved first because the current process is killed right
				// after a successful launch.
				DownloadList.GetInstance().SaveFile();

				ProcessStartInfo psInfo = new ProcessStartInfo();
				psInfo.UseShellExecute = true;
				psInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath;
				psInfo.FileName = Application.ResourceAssembly.Location;
				// With UseShellExecute, the runas verb asks Windows to start this same executable
				// elevated with the given arguments; if the elevation prompt is declined,
				// Process.Start throws Win32Exception.
				psInfo.Verb = "runas";
				psInfo.Arguments = arguments;

				try
				{
					Process.Start(psInfo);
				}
				catch (Win32Exception)
				{
					// The launch failed or was refused, so the current process keeps running and
					// false is returned.
					return resumeExecuting;
				}
				Process.GetCurrentProcess().Kill();
				isSelfRestart = true;

			}
			return isSelfRestart;
		}


		/// <summary>
		/// 请求管理员权限并重启程序
		/// </summary>
		/// <param name="owner">提示框的所属窗口</param>
		public static bool AdministratorRestart(SettingsWindow owner, BusyDecorator busyr, string arguments)
		{
			bool resumeExecuting = false; bool isSelfRestart = false;
			CMessageBoxResult r = CMessageBox.ShowDecorator(Language.GetInstance().GetInfoByKey("NeedProvideAdminPerform"), Language.GetInstance().GetInfoByKey("ContinueComplete"), "AccessDenied", CMessageBoxButton.ContinueAdmNo, CMessageBoxImage.None, CMessageBoxDefaultButton.Continue, owner, busyr, new int[] { 18 }, new bool[0]);
			if (r.Equals(CMessageBoxResult.OK))
			{
				//保存"设置窗口"的数据
				(owner.DataContext as SettingsWindowViewModel).SaveSettings();

				DownloadList.GetInstance().SaveFile();

				ProcessStartInfo psInfo = new ProcessStartInfo();
				psInfo.UseShellExecute = true;
				psInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath;
				psInfo.FileName = Application.ResourceAssembly.Location;
				psInfo.Verb = "runas";
				psInfo.Arguments = arguments;

				try
				{
					Process.Start(psInfo);
				}
				catch (Win32Exception)
				{
					return resumeExecuting;
				}
				Process.GetCurrentProcess().Kill();
				isSelfRestart = true;

			}
			return isSelfRestart;
		}

		/// <summary>
		/// 请求管理员权限并重启程序
		/// </summary>
		/// <param name="owner">提示框的所属窗口</param>
		/// <param name="main_window_view_model">重启前用于保存驱动列表的主窗口视图模型</param>
		public static bool AdministratorRestart(Window owner, BusyDecorator busyr, string arguments, MainWindowViewModel main_window_view_model)
		{
			bool resumeExecuting = false; bool isSelfRestart = false;
			CMessageBoxResult r = CMessageBox.ShowDecorator(Language.GetInstance().GetInfoByKey("NeedProvideAdminPerform"), Language.GetInstance().GetInfoByKey("ContinueComplete"), "AccessDenied", CMessageBoxButton.ContinueAdmNo, CMessageBoxImage.None, CMessageBoxDefaultButton.Continue, owner, busyr, new int[] { 18 }, new bool[0]);
			if (r.Equals(CMessageBoxResult.OK))
			{
				// Saving is handed to the view model here; with a null view model the restart goes
				// ahead with nothing saved.
				if (main_window_view_model != null)
				{
					main_window_view_model.RefreshDriverCountAndSaveFile();
				}

				ProcessStartInfo psInfo = new ProcessStartInfo();
				psInfo.UseShellExecute = true;
				psInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath;
				psInfo.FileName = Application.ResourceAssembly.Location;
				psInfo.Verb = "runas";
				psInfo.Arguments = arguments;

				try
				{
					Process.Start(psInfo);
				}
				catch (Win32Exception)
				{
					return resumeExecuting;
				}
				Process.GetCurrentProcess().Kill();
				isSelfRestart = true;

			}
			return isSelfRestart;
		}

		#region 获取统计分析需要的客户端版本信息
		public static string user_version_info
		{
			get
			{
				string ver = GetFormatVersionForStartup();
				string os_versions = OsVersion.ThisCompletedMachine.ToCompletedString();
				string uuid = GoogleAnalytics.GetMachineGuid();

				// Produces two CRLF-terminated lines: the four-part version and the full OS
				// version string on the first, and the machine GUID on the second.
				return string.Format("DE verion: {0} and OS version: {1} \r\n ID : {2} \r\n",
					ver, os_versions, uuid
					);
			}
		}

		#endregion


		#region 1. 从当前控件向上查找指定类型的父控件

		/// <summary>
		/// 从当前控件向上查找同一类型的最近的一个父类
		/// </summary>
		/// <typeparam name="T">要查找的控件泛型类</typeparam>
		/// <param name="child">从该控件向上查找其父控件</param>
		/// <returns></returns>
		public static T find_parent<T>(DependencyObject child)
									 where T : DependencyObject
		{
			//get parent item
			DependencyObject parentObject = VisualTreeHelper.GetParent(child);

			// Returns null at the root without a match; the starting element itself is never
			// tested, only its ancestors.
			if (parentObject == null) return null;

			if (parentObject is T) return parentObject as T;

			return find_parent<T>(parentObject);
		}
		#endregion

		#region 2. 从当前控件向上查找 VisualTree 下同时有实现 ISendGAble 接口的最近的一个父类
		/// <summary>
		/// 从当前控件向上查找VisualTree下同时有实现ISendGAble接口的最近的一个父类
		/// </summary>
		/// <param name="child"></param>
		/// <returns></returns>
		public static ISendGAble find_ISendGAble_visual_parent(DependencyObject child)
		{
			//get parent item
			DependencyObject parentObject = VisualTreeHelper.GetParent(child);

			// Climbs visual parents only and stops at the first ISendGAble, so a farther ancestor
			// that also implements it is ignored.
			if (parentObject == null) return null;

			if (parentObject != null && parentObject is ISendGAble)
			{
				return (ISendGAble)parentObject;
			}

			return find_ISendGAble_visual_parent(parentObject);
		}
		#endregion

		#region 2. 从当前控件向上查找 LogicalTree 下同时有实现 ISendGAble 接口的最近的一个父类
		/// <summary>
		/// 从当前控件向上查找 LogicalTree 下同时有实现 ISendGAble 接口的最近的一个父类
		/// </summary>
		/// <param name="child"></param>
		/// <returns></returns>
		public static ISendGAble find_ISendGAble_logical_parent(DependencyObject child)
		{
			//get parent item
			DependencyObject parentObject = LogicalTreeHelper.GetParent(child);

			// Each call tests one logical parent, so the result is the closest ISendGAble logical
			// ancestor, or null at the logical root.
			if (parentObject == null) return null;

			if (parentObject != null && parentObject is ISendGAble)
			{
				return parentObject as ISendGAble;
			}

			return find_ISendGAble_logical_parent(parentObject);
		}
		#endregion

		#region 3. 从当前控件向上查找 logical_parent 下同时有实现 ISendGAble 接口的最近的一个父类
		/// <summary>
		/// 从当前控件向上查找 logical_parent 下同时有实现 ISendGAble 接口的最近的一个父类
		/// 与第二种方式不同的是，传参是逻辑上的最顶端父类
		/// </summary>
		/// <param name="child"></param>
		/// <returns></returns>
		public static ISendGAble find_ISendGAble_parent(DependencyObject child)
		{
			//get parent item
			DependencyObject parentObject = LogicalTreeHelper.GetParent(child);

			// Walks LogicalTreeHelper parents recursively and returns the nearest one that
			// implements ISendGAble, or null when the chain ends.
			if (parentObject == null) return null;

			if (parentObject is ISendGAble)
			{
				return parentObject as ISendGAble;
			}

			return find_ISendGAble_parent(parentObject);
		}
		#endregion

		/// <summary>
		/// 获取实现有 ISendGAble 接口的父类的名称
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		public static string get_ISendGAble_parent_name(ISendGAble parent)
		{
			// Only FrameworkElement and FrameworkContentElement carry a Name; any other
			// implementer, or null, gives an empty string.
			string name = string.Empty;
			if (parent is FrameworkElement)
			{
				name = (parent as FrameworkElement).Name;
			}
			else if (parent is FrameworkContentElement)
			{
				name = (parent as FrameworkContentElement).Name;
			}
			return name;
		}

		/// <summary>
		/// 当前产品线是否忽略检查新版本
		/// </summary>
		/// <returns></returns>
		public static bool is_ignore_update_version()
		{
			string[] ignore_update_version_products = new string[] { "ignore_update" };
			
			PartnerConfig config = PartnerConfig.GetInstance();
			// The partner id is lower-cased before the lookup, so "Ignore_Update" matches; a null
			// config returns false.
			if (config != null && ignore_update_version_products.Contains(config.PartnerID.ToLower()))
				return true;
			else
				return false;
		}


		/// <summary>
		/// 因为上一个 PreviewMouseDown 事件被截获，所以模拟PreviewMouseDown，切换到当前待选中的 tabitem
		/// 场景：在audio_project推广版中，点击了当前要选中的 tabitem头 后，PreviewMouseDown 事件被截获
		/// </summary>
		public static void RasieTabItemSelectedEvent(TabItem preSelectedItem, Control source)
		{
			// Raising PreviewMouseDown by hand lets handlers on the tab item run, with source
			// reported as the origin, before selection is forced through IsSelected.
			preSelectedItem.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
			{
				RoutedEvent = Mouse.PreviewMouseDownEvent,
				Source = source
			});

			preSelectedItem.IsSelected = true;
		}

	}
}
