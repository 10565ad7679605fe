/*
 * Shows the application's own styled dialog from any thread and returns the button the user picked
 * as a CMessageBoxResult. Each public method runs a single delegate through
 * Application.Current.Dispatcher.Invoke. Inside it, a new CMessageBoxWindow is created, its
 * bindable properties are filled in (message, hint, caption, icon path, button visibilities,
 * fonts), one button may be given focus, and the window is then displayed. Show overloads display
 * it themselves: through ShowDialog when there is no caption, and otherwise through the window's
 * GA helpers followed by show_dialog_with_ga. The decorator methods hand it to WaitingWindowHelper
 * instead. No state is shared between calls, because each call owns the window it creates.
 */
using System.Windows;
using System;
using DriverEasyWPF.Views;
namespace DriverEasyWPF.Utils
{
	/// <summary>
	/// Static entry points for the styled dialog. Every method takes the same steps in one
	/// dispatcher call on the UI thread: build a CMessageBoxWindow, set text, caption, icon,
	/// buttons and focus, and show it; then it returns its Result. The Show overloads display
	/// the window themselves. The decorator methods hand it to WaitingWindowHelper together with
	/// the main window and a BusyDecorator. When adding an enum value, keep the button and focus mappings
	/// identical across all methods.
	/// </summary>
	public class CMessageBox
	{
		/// <summary>
		/// The bare overload sets only the message and the OK button. Caption, icon, hint and focus
		/// keep whatever values CMessageBoxWindow starts with, and none of the GA methods run
		/// before the dialog is shown. Like every method here, it needs a live WPF Application,
		/// since Application.Current is dereferenced with no check.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText)
		{
			// Declared outside the lambda so that the window created on the dispatcher thread can
			// be read back once Invoke returns. If the constructor or any setter throws, Invoke
			// passes the exception on to the caller and the return statement below is never
			// reached.
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			// The window is a WPF object bound to the thread that creates it, so it is built,
			// filled and shown on the application's dispatcher thread, whichever thread calls.
			// Invoke is synchronous: it returns only after the delegate has run, so Result is
			// read after the dialog has closed. When the caller is already on the UI thread, the
			// delegate runs inline.
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				// A fresh window is built on every call and never reused. Two dialogs requested
				// one after another are therefore separate objects with separate Result values.
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();


			cmessageBoxWindow.MessageBoxText = cmessageBoxText;

			// Only the OK visibility is set. Every other button visibility keeps the window's
			// initial value, so whatever the window shows by default stays as it is.
			cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;



				// ShowDialog runs a nested message loop and returns only when the window closes,
				// so the Result read below is the one the window holds after it has closed.
				cmessageBoxWindow.ShowDialog();

			}));

			// This read happens on the calling thread after Invoke has returned. The variable is
			// non-null here, because any failure to create the window would already have thrown
			// out of Invoke.
			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Adds a caption to the bare overload. Unlike the later captioned overloads, it calls
		/// set_name_for_ga but not send_ga_exception before showing the window.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText, string caption)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();



			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			// The caption goes into both messagebox_title and messagebox_title_default. Each
			// overload that takes a caption writes the same string to both, so a change to how
			// titles are set has to touch both properties.
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;
			cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;

				// The GA helpers run after every property has been assigned and before the window
				// is displayed. Property assignments added later belong above this line so that
				// they take effect before display.
				cmessageBoxWindow.set_name_for_ga();

				cmessageBoxWindow.show_dialog_with_ga();
			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Maps the button choice onto visibility flags and shows the window with plain ShowDialog,
		/// without any GA calls. Example: YesNoCancel makes yes, no and cancel visible. HelpOK,
		/// SendOK and ActivateHelpOK have no case in this switch, so they land in default and show
		/// only OK.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText, CMessageBoxButton CMessageBoxButton)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();


			cmessageBoxWindow.MessageBoxText = cmessageBoxText;



			// default is written first, but C# tests every case label before falling back to
			// default, so its position changes nothing. Only values with no case of their own
			// reach it.
			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
                    // ContinueNo hides the bitmap image with Hidden rather than Collapsed. In WPF,
                    // Hidden keeps the element's layout space, so the dialog's arrangement does
                    // not shift.
                    cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					// ContinueAdmNo leaves the bitmap visible and replaces its Source with
					// whatever image GetShield returns. A new GetUacShield instance is created for
					// each such call.
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
			}


				// The same plain ShowDialog as the bare overload. No GA method is called on this
				// path, even with a button set chosen.
				cmessageBoxWindow.ShowDialog();

			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Caption plus button set. The button switch differs from the caption-less overload in one
		/// place: OK also sets Is_Error_Image. A value that falls to default still shows OK but
		/// leaves Is_Error_Image unchanged.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText, string caption, CMessageBoxButton CMessageBoxButton)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();


			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					// Only the overloads that take a caption or a hint, but no image parameter,
					// tie Is_Error_Image to the OK button. In the overloads with an image
					// parameter, it is set only for CMessageBoxImage.Error.
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
			}


				// From here on, every captioned Show overload makes the same three calls in the
				// same order: send_ga_exception, then set_name_for_ga, then show_dialog_with_ga.
				// All three run after Is_Error_Image and the titles have their final values.
				cmessageBoxWindow.send_ga_exception();
				cmessageBoxWindow.set_name_for_ga();

				cmessageBoxWindow.show_dialog_with_ga();
			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Adds a second text line, the hint, which is always made visible here, and always renders
		/// textBlock in bold. The button mapping, including OK setting Is_Error_Image, matches the
		/// caption-and-button overload.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText, string cmessageBoxHint, string caption, CMessageBoxButton CMessageBoxButton)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			// The hint is shown unconditionally, even when cmessageBoxHint is null or empty.
			// RestartShowDecoratorWithDesc is the one method that checks the string before
			// revealing its hint rows.
			cmessageBoxWindow.tbHintVisibility = Visibility.Visible;
			// Every overload that takes a hint, except RestartShowDecorator and
			// RestartShowDecoratorWithDesc and the font-array decorator, forces textBlock to bold.
			// The font-array decorator makes it bold only through fontWeightArray.
			cmessageBoxWindow.textBlock.FontWeight = FontWeights.Bold;
			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.MessageBoxHint = cmessageBoxHint;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;



			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
			}


				cmessageBoxWindow.send_ga_exception();
				cmessageBoxWindow.set_name_for_ga();

				cmessageBoxWindow.show_dialog_with_ga();
			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Caption, button set and icon. Two independent switches run: the image switch picks
		/// ImagePath and the error flag, and the button switch picks the visible buttons. Neither
		/// depends on the other, so any image can be combined with any button set.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();


			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			// Each known image value sets ImagePath to an application-relative resource path.
			// Error is the only one that also sets Is_Error_Image. Example: Warning sets the warn
			// icon path and leaves Is_Error_Image at its initial value. CMessageBoxImage.Right has
			// no case in the Show overloads.
			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
			}

			// In this overload, OK shows the OK button only. The error look comes solely from the
			// image choice, not from the button set.
			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
			}


				cmessageBoxWindow.send_ga_exception();
				cmessageBoxWindow.set_name_for_ga();

				cmessageBoxWindow.show_dialog_with_ga();
			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Same as the image overload, but the dialog gets an owner window. WPF requires the owner
		/// to belong to the dispatcher thread and to have been shown already; otherwise setting
		/// Owner throws. Passing null is allowed and leaves the dialog unowned.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, Window Owner)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();


			// Owner is assigned before any content is set and well before display, because WPF
			// reads the owner relationship when the window is shown.
			cmessageBoxWindow.Owner = Owner;

			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
			}

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
			}


				cmessageBoxWindow.send_ga_exception();
				cmessageBoxWindow.set_name_for_ga();

				cmessageBoxWindow.show_dialog_with_ga();
			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Hint, caption, buttons, image and owner. textBlock is bold and the hint row is visible
		/// regardless of the hint's content.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText,string cmessageBoxHint, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, Window Owner)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			cmessageBoxWindow.Owner = Owner;
			cmessageBoxWindow.textBlock.FontWeight = FontWeights.Bold;

			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.tbHintVisibility = Visibility.Visible;
			cmessageBoxWindow.MessageBoxHint = cmessageBoxHint;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
			}

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				// ContinueNo here does not touch the bitmap, so it stays at its initial
				// visibility. The same is true in the eight-parameter Show and in the two
				// hint-and-default-button decorators.
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
			}

				// Same GA sequence as the other captioned overloads: report, name, then display
				// with show_dialog_with_ga.
				cmessageBoxWindow.send_ga_exception();
				cmessageBoxWindow.set_name_for_ga();

				cmessageBoxWindow.show_dialog_with_ga();
			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// The most complete Show overload. It adds a default button that receives keyboard focus,
		/// on top of the hint, image, buttons and owner.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText,string cmessageBoxHint, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, CMessageBoxDefaultButton CMessageBoxDefaultButton, Window Owner)
		{

			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			cmessageBoxWindow.Owner = Owner;
			cmessageBoxWindow.textBlock.FontWeight = FontWeights.Bold;

			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.tbHintVisibility = Visibility.Visible;
			cmessageBoxWindow.MessageBoxHint = cmessageBoxHint;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
			}

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
			}

			// Each default-button value calls Focus on one fixed focusButton_N control. None, and
			// any value with no case here (FeedbackHelp in this overload), focus nothing.
			switch (CMessageBoxDefaultButton)
			{
				case CMessageBoxDefaultButton.OK:
					cmessageBoxWindow.focusButton_5.Focus();
					break;
				case CMessageBoxDefaultButton.Cancel:
					cmessageBoxWindow.focusButton_8.Focus();
					break;
				case CMessageBoxDefaultButton.Yes:
					cmessageBoxWindow.focusButton_6.Focus();
					break;
				case CMessageBoxDefaultButton.No:
					cmessageBoxWindow.focusButton_7.Focus();
					break;
				case CMessageBoxDefaultButton.Help:
					cmessageBoxWindow.focusButton_1.Focus();
					break;
				case CMessageBoxDefaultButton.Continue:
					cmessageBoxWindow.focusButton_0.Focus();
					// Continue also replaces the style of focusButton_0 with the
					// GlobalNormalButtonStyle resource, looked up from Owner. A null Owner
					// therefore throws here. FindResource throws if the key is not found, and the
					// as-cast yields null if the resource is not a Style.
					cmessageBoxWindow.focusButton_0.Style = Owner.FindResource("GlobalNormalButtonStyle") as System.Windows.Style;
					break;
				case CMessageBoxDefaultButton.RestartNow:
					cmessageBoxWindow.focusButton_9.Focus();
					break;
				case CMessageBoxDefaultButton.Send:
					cmessageBoxWindow.focusButton_4.Focus();
					break;
				case CMessageBoxDefaultButton.None:
					break;
			}


				cmessageBoxWindow.send_ga_exception();
				cmessageBoxWindow.set_name_for_ga();

				cmessageBoxWindow.show_dialog_with_ga();
			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Default-button overload without an owner or hint. Because there is no window to look
		/// resources up from, Continue here only moves focus and leaves the style of focusButton_0
		/// unchanged.
		/// </summary>
		public static CMessageBoxResult Show(string cmessageBoxText, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, CMessageBoxDefaultButton CMessageBoxDefaultButton)
		{

			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
			}

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
			}

			switch (CMessageBoxDefaultButton)
			{
				case CMessageBoxDefaultButton.OK:
					cmessageBoxWindow.focusButton_5.Focus();
					break;
				case CMessageBoxDefaultButton.Cancel:
					cmessageBoxWindow.focusButton_8.Focus();
					break;
				case CMessageBoxDefaultButton.Yes:
					cmessageBoxWindow.focusButton_6.Focus();
					break;
				case CMessageBoxDefaultButton.No:
					cmessageBoxWindow.focusButton_7.Focus();
					break;
				case CMessageBoxDefaultButton.Help:
					cmessageBoxWindow.focusButton_1.Focus();
					break;
				// Continue sets focus only; the restyle done in the owner and decorator overloads
				// is absent on this path.
				case CMessageBoxDefaultButton.Continue:
					cmessageBoxWindow.focusButton_0.Focus();
					break;
				case CMessageBoxDefaultButton.RestartNow:
					cmessageBoxWindow.focusButton_9.Focus();
					break;
				case CMessageBoxDefaultButton.Send:
					cmessageBoxWindow.focusButton_4.Focus();
					break;
				case CMessageBoxDefaultButton.None:
					break;
			}


				cmessageBoxWindow.send_ga_exception();
				cmessageBoxWindow.set_name_for_ga();

				cmessageBoxWindow.show_dialog_with_ga();
			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// A fixed-layout restart prompt. It always uses the info icon and always shows the
		/// restart-now and restart-later buttons, and it offers no button-set parameter. Only focus
		/// is configurable, through the default-button switch.
		/// </summary>
		public static CMessageBoxResult RestartShowDecorator(string cmessageBoxText, string cmessageBoxHint, string caption, CMessageBoxDefaultButton CMessageBoxDefaultButton, Window mainWindow, BusyDecorator busyr)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			cmessageBoxWindow.tbHintVisibility = Visibility.Visible;
			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.MessageBoxHint = cmessageBoxHint;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;
			cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";

			// These two restart buttons are the only ones this method turns visible. Every other
			// button visibility stays at the window's initial value.
			cmessageBoxWindow.btn_restart_now_Visibility = Visibility.Visible;
			cmessageBoxWindow.btn_restart_later_Visibility = Visibility.Visible;

			switch (CMessageBoxDefaultButton)
			{
				case CMessageBoxDefaultButton.OK:
					cmessageBoxWindow.focusButton_5.Focus();
					break;
				case CMessageBoxDefaultButton.Cancel:
					cmessageBoxWindow.focusButton_8.Focus();
					break;
				case CMessageBoxDefaultButton.Yes:
					cmessageBoxWindow.focusButton_6.Focus();
					break;
				case CMessageBoxDefaultButton.No:
					cmessageBoxWindow.focusButton_7.Focus();
					break;
				case CMessageBoxDefaultButton.Help:
					cmessageBoxWindow.focusButton_1.Focus();
					break;
				case CMessageBoxDefaultButton.Continue:
					cmessageBoxWindow.focusButton_0.Focus();
					// Continue restyles focusButton_0 with a resource looked up from mainWindow,
					// so mainWindow must be non-null when Continue is chosen.
					cmessageBoxWindow.focusButton_0.Style = mainWindow.FindResource("GlobalNormalButtonStyle") as System.Windows.Style;
					break;
				case CMessageBoxDefaultButton.RestartNow:
					cmessageBoxWindow.focusButton_9.Focus();
					break;
				case CMessageBoxDefaultButton.Send:
					cmessageBoxWindow.focusButton_4.Focus();
					break;
				case CMessageBoxDefaultButton.None:
					break;
			}

				// Instead of showing the window directly, it is passed with mainWindow and busyr
				// to a new WaitingWindowHelper. This call runs inside the dispatcher delegate, so
				// the helper starts on the UI thread.
				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			// Result is read as soon as OpenWaitingWindowsThreads returns. What it holds at that
			// moment depends on how that helper displays the window.
			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// A restart prompt whose two hint rows, font sizes and weights, and an optional list of
		/// items are all controlled by the caller. restart_type picks which view-model list is
		/// shown. fontSizeArray and fontWeightArray must not be null: reading Length on a null
		/// array throws inside Invoke, and the exception reaches the caller.
		/// </summary>
		public static CMessageBoxResult RestartShowDecoratorWithDesc(string cmessageBoxText, string cmessageBoxHint, string cmessageBoxHintBottom, string caption, CMessageBoxDefaultButton CMessageBoxDefaultButton, Window mainWindow, BusyDecorator busyr, int[] fontSizeArray, bool[] fontWeightArray, DriverEasyWPF.Models.RestartType restart_type)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			// The top hint row is revealed only when the string has content. A null or empty hint
			// leaves that row at its initial visibility.
			if (!string.IsNullOrEmpty(cmessageBoxHint))
			{
				cmessageBoxWindow.tbHintVisibility = Visibility.Visible;
				cmessageBoxWindow.MessageBoxHint = cmessageBoxHint;
			}

			// The bottom hint row follows the same rule: MessageBoxHintBottom is set and shown
			// only for a non-empty string.
			if (!string.IsNullOrEmpty(cmessageBoxHintBottom))
			{
				cmessageBoxWindow.tbHintBottomVisibility = Visibility.Visible;
				cmessageBoxWindow.MessageBoxHintBottom = cmessageBoxHintBottom;
			}

			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;
			cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
			cmessageBoxWindow.btn_restart_now_Visibility = Visibility.Visible;
			cmessageBoxWindow.btn_restart_later_Visibility = Visibility.Visible;


			// Array positions are fixed: 0 is the size of textBlock, 1 is the size of textBlock1,
			// and 2 is the title font size. Extra entries are ignored and missing ones leave that
			// size unchanged. Example: {14, 12} sets textBlock to 14 and textBlock1 to 12, and
			// leaves the title size alone.
			for (int i = 0; i < fontSizeArray.Length; i++)
			{
				switch (i)
				{
					case 0:
						cmessageBoxWindow.textBlock.FontSize = fontSizeArray[i];
						break;
					case 1:
						cmessageBoxWindow.textBlock1.FontSize = fontSizeArray[i];
						break;
					case 2:
						cmessageBoxWindow.TitleFontSize = fontSizeArray[i];
						break;
				}
			}

			// The weight flags use the same positions as the sizes. true applies Bold; false does
			// not reset the weight to normal, it only skips that element. Example: {false, true}
			// bolds only textBlock1.
			for (int i = 0; i < fontWeightArray.Length; i++)
			{
				switch (i)
				{
					case 0:
						if (fontWeightArray[i])
						{
							cmessageBoxWindow.textBlock.FontWeight = FontWeights.Bold;
						}
						break;
					case 1:
						if (fontWeightArray[i])
						{
							cmessageBoxWindow.textBlock1.FontWeight = FontWeights.Bold;
						}
						break;
					case 2:
						if (fontWeightArray[i])
						{
							cmessageBoxWindow.TitleFontWeight = FontWeights.Bold;
						}
						break;
				}
			}
			// The item list can be filled only when mainWindow is the application's MainWindow.
			// Any other window type skips the list, and the border stays at its initial
			// visibility.
			if (mainWindow is MainWindow)
			{
				var vm = (mainWindow as MainWindow).DataContext as DriverEasyWPF.ViewModels.MainWindowViewModel;

				// Update shows need_restart_list from DownloadAllView, and Rollback shows
				// Rollback_List. Any other restart_type shows no list.
				if (restart_type.Equals(DriverEasyWPF.Models.RestartType.Update))
				{
					// The border is revealed only for a non-empty list. With a count of zero,
					// neither the border nor ItemsSource is changed.
					if (vm.DownloadAllView.need_restart_list.Count > 0)
					{
						cmessageBoxWindow.border.Visibility = Visibility.Visible;
						cmessageBoxWindow.itemsControl.ItemsSource = vm.DownloadAllView.need_restart_list;
					}
				}
				else if (restart_type.Equals(DriverEasyWPF.Models.RestartType.Rollback))
				{
					if (vm.Rollback_List.Count > 0)
					{
						cmessageBoxWindow.border.Visibility = Visibility.Visible;
						cmessageBoxWindow.itemsControl.ItemsSource = vm.Rollback_List;
					}
				}
			}


			// Same default-button mapping as the other decorators. Continue again reads its style
			// from mainWindow.
			switch (CMessageBoxDefaultButton)
			{
				case CMessageBoxDefaultButton.OK:
					cmessageBoxWindow.focusButton_5.Focus();
					break;
				case CMessageBoxDefaultButton.Cancel:
					cmessageBoxWindow.focusButton_8.Focus();
					break;
				case CMessageBoxDefaultButton.Yes:
					cmessageBoxWindow.focusButton_6.Focus();
					break;
				case CMessageBoxDefaultButton.No:
					cmessageBoxWindow.focusButton_7.Focus();
					break;
				case CMessageBoxDefaultButton.Help:
					cmessageBoxWindow.focusButton_1.Focus();
					break;
				case CMessageBoxDefaultButton.Continue:
					cmessageBoxWindow.focusButton_0.Focus();
					cmessageBoxWindow.focusButton_0.Style = mainWindow.FindResource("GlobalNormalButtonStyle") as System.Windows.Style;
					break;
				case CMessageBoxDefaultButton.RestartNow:
					cmessageBoxWindow.focusButton_9.Focus();
					break;
				case CMessageBoxDefaultButton.Send:
					cmessageBoxWindow.focusButton_4.Focus();
					break;
				case CMessageBoxDefaultButton.None:
					break;
			}

				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				// This is the only call in the class that passes WindowStartupLocation.CenterOwner
				// to OpenWaitingWindowsThreads. The other decorators use the three-argument form.
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr, WindowStartupLocation.CenterOwner);

			}));
			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Decorator counterpart of the bare Show. It shows the message with OK only, and routes
		/// display through WaitingWindowHelper with mainWindow and busyr instead of ShowDialog.
		/// </summary>
		public static CMessageBoxResult ShowDecorator(string cmessageBoxText, Window mainWindow, BusyDecorator busyr)
        {
            DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();


            cmessageBoxWindow.MessageBoxText = cmessageBoxText;

            cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;

                // No GA method is called in any decorator method; display goes straight to the
                // helper.
                WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
                waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

            }));

            return cmessageBoxWindow.Result;
        }

      
        /// <summary>
        /// Decorator with caption. Both title properties receive the caption, and only OK is made
        /// visible.
        /// </summary>
        public static CMessageBoxResult ShowDecorator(string cmessageBoxText, string caption, Window mainWindow, BusyDecorator busyr)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();


			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;
			cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;

				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// The decorator button switch adds three values that the Show overloads lack. HelpOK,
		/// SendOK and ActivateHelpOK each pair one extra button with OK. Example: SendOK makes
		/// btn_send and btn_ok visible.
		/// </summary>
		public static CMessageBoxResult ShowDecorator(string cmessageBoxText, CMessageBoxButton CMessageBoxButton, Window mainWindow, BusyDecorator busyr)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();


			cmessageBoxWindow.MessageBoxText = cmessageBoxText;



			// Unlike the Show overloads, no button value sets Is_Error_Image in any decorator
			// method. Only CMessageBoxImage.Error does, where an image parameter exists.
			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.HelpOK:
					cmessageBoxWindow.btn_help_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.SendOK:
					cmessageBoxWindow.btn_send_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
                // ActivateHelpOK uses its own visibility flag, btn_help_activate, which is
                // separate from the btn_help flag used by HelpOK.
                case CMessageBoxButton.ActivateHelpOK:
                    cmessageBoxWindow.btn_help_activate_Visibility = Visibility.Visible;
                    cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
                    break;
            }

				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Decorator with caption and button set. The button mapping is identical to the
		/// caption-less decorator, including the three helper-button values.
		/// </summary>
		public static CMessageBoxResult ShowDecorator(string cmessageBoxText, string caption, CMessageBoxButton CMessageBoxButton, Window mainWindow, BusyDecorator busyr)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();


			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.HelpOK:
					cmessageBoxWindow.btn_help_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.SendOK:
					cmessageBoxWindow.btn_send_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ActivateHelpOK:
					cmessageBoxWindow.btn_help_activate_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
			}

				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Decorator with hint: the hint row is always shown and textBlock is always bold, whatever
		/// the hint contains.
		/// </summary>
		public static CMessageBoxResult ShowDecorator(string cmessageBoxText, string cmessageBoxHint, string caption, CMessageBoxButton CMessageBoxButton, Window mainWindow, BusyDecorator busyr)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			cmessageBoxWindow.tbHintVisibility = Visibility.Visible;
			cmessageBoxWindow.textBlock.FontWeight = FontWeights.Bold;
			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.MessageBoxHint = cmessageBoxHint;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.HelpOK:
					cmessageBoxWindow.btn_help_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.SendOK:
					cmessageBoxWindow.btn_send_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ActivateHelpOK:
					cmessageBoxWindow.btn_help_activate_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
			}

				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Decorator with caption, buttons and image. Its image switch has one case more than the
		/// Show overloads.
		/// </summary>
		public static CMessageBoxResult ShowDecorator(string cmessageBoxText, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, Window mainWindow, BusyDecorator busyr)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
				// Right is handled only in the decorator methods that take an image, and it
				// selects its own icon path.
				case CMessageBoxImage.Right:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-right-_60x60.png";
					break;
			}

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.HelpOK:
					cmessageBoxWindow.btn_help_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.SendOK:
					cmessageBoxWindow.btn_send_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ActivateHelpOK:
					cmessageBoxWindow.btn_help_activate_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
			}

				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Decorator combining hint, image, buttons and default focus. ContinueNo here does not
		/// hide the bitmap, and FeedbackHelp has no case, so it focuses nothing.
		/// </summary>
		public static CMessageBoxResult ShowDecorator(string cmessageBoxText, string cmessageBoxHint, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, CMessageBoxDefaultButton CMessageBoxDefaultButton, Window mainWindow, BusyDecorator busyr)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			// textBlock is forced to bold before any text is assigned. The order does not matter,
			// since the text assignment does not touch the font weight.
			cmessageBoxWindow.textBlock.FontWeight = FontWeights.Bold;
			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.tbHintVisibility = Visibility.Visible;
			cmessageBoxWindow.MessageBoxHint = cmessageBoxHint;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
				case CMessageBoxImage.Right:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-right-_60x60.png";
					break;
			}

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.HelpOK:
					cmessageBoxWindow.btn_help_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.SendOK:
					cmessageBoxWindow.btn_send_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ActivateHelpOK:
					cmessageBoxWindow.btn_help_activate_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
			}

			// Continue reads GlobalNormalButtonStyle from mainWindow, so this path needs
			// mainWindow to be non-null.
			switch (CMessageBoxDefaultButton)
			{
				case CMessageBoxDefaultButton.OK:
					cmessageBoxWindow.focusButton_5.Focus();
					break;
				case CMessageBoxDefaultButton.Cancel:
					cmessageBoxWindow.focusButton_8.Focus();
					break;
				case CMessageBoxDefaultButton.Yes:
					cmessageBoxWindow.focusButton_6.Focus();
					break;
				case CMessageBoxDefaultButton.No:
					cmessageBoxWindow.focusButton_7.Focus();
					break;
				case CMessageBoxDefaultButton.Help:
					cmessageBoxWindow.focusButton_1.Focus();
					break;
				case CMessageBoxDefaultButton.Continue:
					cmessageBoxWindow.focusButton_0.Focus();
					cmessageBoxWindow.focusButton_0.Style = mainWindow.FindResource("GlobalNormalButtonStyle") as System.Windows.Style;
					break;
				case CMessageBoxDefaultButton.RestartNow:
					cmessageBoxWindow.focusButton_9.Focus();
					break;
				case CMessageBoxDefaultButton.Send:
					cmessageBoxWindow.focusButton_4.Focus();
					break;
				case CMessageBoxDefaultButton.None:
					break;
			}

				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			return cmessageBoxWindow.Result;

		}

		/// <summary>
		/// The hint-and-focus decorator with caller-chosen fonts. It applies the size and weight
		/// arrays first, and textBlock is bold only if fontWeightArray[0] is true. Both arrays must
		/// be non-null.
		/// </summary>
		public static CMessageBoxResult ShowDecorator(string cmessageBoxText, string cmessageBoxHint, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, CMessageBoxDefaultButton CMessageBoxDefaultButton, Window mainWindow, BusyDecorator busyr, int[] fontSizeArray, bool[] fontWeightArray)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();
			// Same fixed positions as RestartShowDecoratorWithDesc: 0 is textBlock, 1 is
			// textBlock1, 2 is the title. Example: {16} changes only the size of textBlock.
			for (int i = 0; i < fontSizeArray.Length; i++)
			{
				switch (i)
				{
					case 0:
						cmessageBoxWindow.textBlock.FontSize = fontSizeArray[i];
						break;
					case 1:
						cmessageBoxWindow.textBlock1.FontSize = fontSizeArray[i];
						break;
					case 2:
						cmessageBoxWindow.TitleFontSize = fontSizeArray[i];
						break;
				}
			}

			for (int i = 0; i < fontWeightArray.Length; i++)
			{
				switch (i)
				{
					case 0:
						if (fontWeightArray[i])
						{
							cmessageBoxWindow.textBlock.FontWeight = FontWeights.Bold;
						}
						break;
					case 1:
						if (fontWeightArray[i])
						{
							cmessageBoxWindow.textBlock1.FontWeight = FontWeights.Bold;
						}
						break;
					case 2:
						if (fontWeightArray[i])
						{
							cmessageBoxWindow.TitleFontWeight = FontWeights.Bold;
						}
						break;
				}
			}

			// The hint row is always made visible here, whether or not cmessageBoxHint has
			// content.
			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.tbHintVisibility = Visibility.Visible;
			cmessageBoxWindow.MessageBoxHint = cmessageBoxHint;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
				case CMessageBoxImage.Right:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-right-_60x60.png";
					break;
			}

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.HelpOK:
					cmessageBoxWindow.btn_help_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.SendOK:
					cmessageBoxWindow.btn_send_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ActivateHelpOK:
					cmessageBoxWindow.btn_help_activate_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
			}

			switch (CMessageBoxDefaultButton)
			{
				case CMessageBoxDefaultButton.OK:
					cmessageBoxWindow.focusButton_5.Focus();
					break;
				case CMessageBoxDefaultButton.Cancel:
					cmessageBoxWindow.focusButton_8.Focus();
					break;
				case CMessageBoxDefaultButton.Yes:
					cmessageBoxWindow.focusButton_6.Focus();
					break;
				case CMessageBoxDefaultButton.No:
					cmessageBoxWindow.focusButton_7.Focus();
					break;
				case CMessageBoxDefaultButton.Help:
					cmessageBoxWindow.focusButton_1.Focus();
					break;
				case CMessageBoxDefaultButton.Continue:
					cmessageBoxWindow.focusButton_0.Focus();
					cmessageBoxWindow.focusButton_0.Style = mainWindow.FindResource("GlobalNormalButtonStyle") as System.Windows.Style;
					break;
				case CMessageBoxDefaultButton.RestartNow:
					cmessageBoxWindow.focusButton_9.Focus();
					break;
				case CMessageBoxDefaultButton.Send:
					cmessageBoxWindow.focusButton_4.Focus();
					break;
				// FeedbackHelp is the only default-button value that also changes visibility. It
				// reveals btn_feedback_help as well as focusing focusButton_2. Only this method
				// and the next decorator handle it.
				case CMessageBoxDefaultButton.FeedbackHelp:
					cmessageBoxWindow.focusButton_2.Focus();
					cmessageBoxWindow.btn_feedback_help_Visibility = Visibility.Visible;
					break;
				case CMessageBoxDefaultButton.None:
					break;
			}

				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			return cmessageBoxWindow.Result;

		}

		/// <summary>
		/// Decorator with caption, buttons, image and default focus, but no hint. It handles
		/// FeedbackHelp like the font-array decorator, and it hides the bitmap for ContinueNo.
		/// </summary>
		public static CMessageBoxResult ShowDecorator(string cmessageBoxText, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, CMessageBoxDefaultButton CMessageBoxDefaultButton, Window mainWindow, BusyDecorator busyr)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;

			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
				case CMessageBoxImage.Right:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-right-_60x60.png";
					break;
			}

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.HelpOK:
					cmessageBoxWindow.btn_help_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.SendOK:
					cmessageBoxWindow.btn_send_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ActivateHelpOK:
					cmessageBoxWindow.btn_help_activate_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
			}

			switch (CMessageBoxDefaultButton)
			{
				case CMessageBoxDefaultButton.OK:
					cmessageBoxWindow.focusButton_5.Focus();
					break;
				case CMessageBoxDefaultButton.Cancel:
					cmessageBoxWindow.focusButton_8.Focus();
					break;
				case CMessageBoxDefaultButton.Yes:
					cmessageBoxWindow.focusButton_6.Focus();
					break;
				case CMessageBoxDefaultButton.No:
					cmessageBoxWindow.focusButton_7.Focus();
					break;
				case CMessageBoxDefaultButton.Help:
					cmessageBoxWindow.focusButton_1.Focus();
					break;
				case CMessageBoxDefaultButton.Continue:
					cmessageBoxWindow.focusButton_0.Focus();
					cmessageBoxWindow.focusButton_0.Style = mainWindow.FindResource("GlobalNormalButtonStyle") as System.Windows.Style;
					break;
				case CMessageBoxDefaultButton.RestartNow:
					cmessageBoxWindow.focusButton_9.Focus();
					break;
				case CMessageBoxDefaultButton.Send:
					cmessageBoxWindow.focusButton_4.Focus();
					break;
				// Focus goes to focusButton_2 and the feedback-help button is made visible in the
				// same step, so that button appears only when it is also the default.
				case CMessageBoxDefaultButton.FeedbackHelp:
					cmessageBoxWindow.focusButton_2.Focus();
					cmessageBoxWindow.btn_feedback_help_Visibility = Visibility.Visible;
					break;
				case CMessageBoxDefaultButton.None:
					break;
			}

				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			return cmessageBoxWindow.Result;
		}

		/// <summary>
		/// Same layout options as the previous decorator, but it also stores a caller-supplied
		/// action on the window's ClickSendInfoCommand. FeedbackHelp has no case here, so it
		/// focuses nothing.
		/// </summary>
		public static CMessageBoxResult ShowDecoratorWithViewModel(string cmessageBoxText, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, CMessageBoxDefaultButton CMessageBoxDefaultButton, Window mainWindow, BusyDecorator busyr, Action<object> commandMethod)
		{
			DriverEasyWPF.Views.CMessageBoxWindow cmessageBoxWindow = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				cmessageBoxWindow = new DriverEasyWPF.Views.CMessageBoxWindow();

			cmessageBoxWindow.MessageBoxText = cmessageBoxText;
			cmessageBoxWindow.messagebox_title = caption;
			cmessageBoxWindow.messagebox_title_default = caption;
			// The action is wrapped in a new Action<object> and set before the window is
			// displayed, so it is already in place while the dialog is open. Only SendOK makes
			// btn_send visible.
			cmessageBoxWindow.ClickSendInfoCommand.ExecuteAction = new Action<object>(commandMethod);

			switch (CMessageBoxImage)
			{
				default:
					cmessageBoxWindow.Visibility = System.Windows.Visibility.Hidden;
					break;

				case CMessageBoxImage.Error:
					cmessageBoxWindow.Is_Error_Image = true;
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-error_60x60.png";
					break;
				case CMessageBoxImage.Question:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-question_60x60.png";
					break;
				case CMessageBoxImage.Warning:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-warn_60x60.png";
					break;
				case CMessageBoxImage.Information:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-info_60x60.png";
					break;
				case CMessageBoxImage.Right:
					cmessageBoxWindow.ImagePath = "/Interface/common/icon-right-_60x60.png";
					break;
			}

			switch (CMessageBoxButton)
			{
				default:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OK:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.OKCancel:
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNo:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.YesNoCancel:
					cmessageBoxWindow.btn_yes_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_cancel_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueNo:
					cmessageBoxWindow.bitmap.Visibility = Visibility.Hidden;
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ContinueAdmNo:
					GetUacShield getUacShield = new GetUacShield();
					cmessageBoxWindow.bitmap.Source = getUacShield.GetShield();
					cmessageBoxWindow.btn_continue_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_no_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.HelpOK:
					cmessageBoxWindow.btn_help_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.SendOK:
					cmessageBoxWindow.btn_send_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
				case CMessageBoxButton.ActivateHelpOK:
					cmessageBoxWindow.btn_help_activate_Visibility = Visibility.Visible;
					cmessageBoxWindow.btn_ok_Visibility = Visibility.Visible;
					break;
			}

			switch (CMessageBoxDefaultButton)
			{
				case CMessageBoxDefaultButton.OK:
					cmessageBoxWindow.focusButton_5.Focus();
					break;
				case CMessageBoxDefaultButton.Cancel:
					cmessageBoxWindow.focusButton_8.Focus();
					break;
				case CMessageBoxDefaultButton.Yes:
					cmessageBoxWindow.focusButton_6.Focus();
					break;
				case CMessageBoxDefaultButton.No:
					cmessageBoxWindow.focusButton_7.Focus();
					break;
				case CMessageBoxDefaultButton.Help:
					cmessageBoxWindow.focusButton_1.Focus();
					break;
				case CMessageBoxDefaultButton.Continue:
					cmessageBoxWindow.focusButton_0.Focus();
					cmessageBoxWindow.focusButton_0.Style = mainWindow.FindResource("GlobalNormalButtonStyle") as System.Windows.Style;
					break;
				case CMessageBoxDefaultButton.RestartNow:
					cmessageBoxWindow.focusButton_9.Focus();
					break;
				case CMessageBoxDefaultButton.Send:
					cmessageBoxWindow.focusButton_4.Focus();
					break;
				case CMessageBoxDefaultButton.None:
					break;
			}

				// Display goes through WaitingWindowHelper like the other decorators. Result is
				// read as soon as that call returns.
				WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
				waitingWindowHelper.OpenWaitingWindowsThreads(cmessageBoxWindow, mainWindow, busyr);

			}));

			return cmessageBoxWindow.Result;

		}

	}
}
