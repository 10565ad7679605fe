/*
 * Plays an animated GIF inside a Viewbox by stacking one Image per frame on a Canvas and switching
 * their visibility. CreateGifAnimation has GifBitmapDecoder supply the frame bitmaps, while a byte
 * parser fills in each frame's offset, delay and disposal value plus the loop count, and the two
 * are paired by index. A DispatcherTimer then calls NextFrame, which uses frameList, frameCounter,
 * currentLoop and numberOfLoops to choose what to show next. CreateGifAnimation must run before
 * StartAnimation; it calls DeleteFrames first to reset this state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;

namespace DriverEasyWPF.Utils
{
	/// <summary>
	/// Represents an animated GIF control
	/// </summary>
	internal class GifAnimation : Viewbox
	{

		#region GifFrame class

		/// <summary>
		/// One frame plus the values parsed for it: position and size in pixels, delay in
		/// hundredths of a second (times 10 gives the timer's milliseconds) and the disposal code.
		/// </summary>
		private class GifFrame : Image
		{
			public int FrameDelay;

			public int DisposalMethod;

			public int FrameLeft;

			public int FrameTop;

			public int FrameWidth;

			public int FrameHeight;
		}

		#endregion


		#region Private Member Variables

		private Canvas canvas = null;

		private List<GifFrame> frameList = null;

		private int frameCounter = 0;

		private int numberOfFrames;

		/// <summary>
		/// -1 means no loop extension was read, 0 means repeat forever, and a positive value is the
		/// number of passes before stopping.
		/// </summary>
		private int numberOfLoops = -1;

		private int currentLoop;

		private int logicalWidth;

		private int logicalHeight;

		private DispatcherTimer frameTimer;

		/// <summary>
		/// Gathers graphic-control values until the next image descriptor fills in its geometry,
		/// appends it to frameList and starts a fresh frame.
		/// </summary>
		private GifFrame currentParseGifFrame;

		#endregion

		public GifAnimation()
		{
			//Create the canvas.
			//It is used as the parent of the different GIF frames.
			this.canvas = new Canvas();
			this.Child = this.canvas;
		}

		#region Private Methods

		private void DeleteFrames()
		{
			if (this.frameList != null)
			{
				this.frameList.Clear();
			}
			this.frameList = null;
			this.canvas.Children.Clear();
			this.frameCounter = 0;
			this.numberOfFrames = 0;
			this.numberOfLoops = -1;
			this.currentLoop = 0;
			this.logicalWidth = 0;
			this.logicalHeight = 0;
			if (this.frameTimer != null)
			{
				this.frameTimer.Stop();
				this.frameTimer = null;
			}
		}

		private void ParseGif(byte[] gifData)
		{
			this.frameList = new List<GifFrame>();
			this.currentParseGifFrame = new GifFrame();
			this.ParseGifDataStream(gifData, 0);
		}

		private int ParseBlock(byte[] gifData, int offset)
		{
			// Dispatches on the block introducer: 59 ends the stream (-1 stops
			// ParseGifDataStream), 44 is an image descriptor and 33 an extension, with label 249
			// marking a graphic control extension; any other byte aborts parsing.
			switch (gifData[offset])
			{
				case 59:
					{
						return -1;
					}
				case 44:
					{
						offset = this.ParseGraphicBlock(gifData, offset);
						this.frameList.Add(this.currentParseGifFrame);
						this.currentParseGifFrame = new GifFrame();
						return offset;
					}
				case 33:
					{
						if (gifData[offset + 1] == 249)
						{
							return this.ParseGraphicControlExtension(gifData, offset);
						}
						return this.ParseExtensionBlock(gifData, offset);
					}
			}
			throw new Exception("GIF format incorrect: missing graphic block or special-purpose block. ");
		}//end method


		private int ParseGraphicControlExtension(byte[] gifData, int offset)
		{
			int result = offset;
			// The block size at offset+2 gives the position just past the block; bits 2-4 of the
			// packed byte hold the disposal method, so for example 0x09 gives (0x09 & 28) >> 2 =
			// 2.
			int num = (int)gifData[offset + 2];
			result = offset + num + 2 + 1;
			byte b = gifData[offset + 3];
			this.currentParseGifFrame.DisposalMethod = (int)((b & 28) >> 2);
			ushort num2 = BitConverter.ToUInt16(gifData, offset + 4);
			this.currentParseGifFrame.FrameDelay = (int)num2;
			while (gifData[result] != 0)
			{
				result += (int)gifData[result] + 1;
			}
			result++;
			return result;
		}

		private int ParseLogicalScreen(byte[] gifData, int offset)
		{
			// The packed flags sit at offset+4, and the next block starts 7 bytes in, after any
			// global color table. With packed byte 0xF7 the table has 2^(7+1) = 256 entries of 3
			// bytes, so 768 bytes are skipped and parsing resumes at offset+775.
			this.logicalWidth = (int)BitConverter.ToUInt16(gifData, offset);
			this.logicalHeight = (int)BitConverter.ToUInt16(gifData, offset + 2);
			byte b = gifData[offset + 4];
			bool flag = (b & 0x80) > 0;
			int num = offset + 7;
			if (flag)
			{
				int num2 = (int)(b & 0x7);
				num2 = (int)(System.Math.Pow(2.0, (double)(num2 + 1))) * 3;
				num += num2;
			}
			return num;
		}

		private int ParseGraphicBlock(byte[] gifData, int offset)
		{
			this.currentParseGifFrame.FrameLeft = (int)BitConverter.ToUInt16(gifData, offset + 1);
			this.currentParseGifFrame.FrameTop = (int)BitConverter.ToUInt16(gifData, offset + 3);
			this.currentParseGifFrame.FrameWidth = (int)BitConverter.ToUInt16(gifData, offset + 5);
			this.currentParseGifFrame.FrameHeight = (int)BitConverter.ToUInt16(gifData, offset + 7);
			if (this.currentParseGifFrame.FrameWidth > this.logicalWidth)
			{
				this.logicalWidth = this.currentParseGifFrame.FrameWidth;
			}
			if (this.currentParseGifFrame.FrameHeight > this.logicalHeight)
			{
				this.logicalHeight = this.currentParseGifFrame.FrameHeight;
			}
			byte b = gifData[offset + 9];
			bool flag = (b & 0x80) > 0;
			// Byte offset+9 is the packed field; past an optional local color table, 2 more bytes
			// skip that field and the code-size byte, which leaves num at the first image-data
			// sub-block.
			int num = offset + 9;
			if (flag)
			{
				int num2 = (int)(b & 0x7);
				num2 = (int)System.Math.Pow(2.0, (double)(num2 + 1)) * 3;
				num += num2;
			}
			num += 1 + 1;
			while ((gifData[num] != 0))
			{
				num += (int)gifData[num];
				num++;
			}
			num++;
			return num;
		}

		private int ParseExtensionBlock(byte[] gifData, int offset)
		{
			int result = offset;
			int num = (int)gifData[offset + 2];
			result = offset + num + 2 + 1;
			// An application extension (label 255) with a matching 8-byte identifier carries a
			// loop count at offset+16. A positive count is raised by one, so a stored 2 gives 3
			// passes in NextFrame, while 0 stays 0 and repeats forever.
			if (gifData[offset + 1] == 255 && num > 10 && Encoding.ASCII.GetString(gifData, offset + 3, 8) == "NETSCAPE")
			{
				this.numberOfLoops = (int)BitConverter.ToUInt16(gifData, offset + 16);
				if (this.numberOfLoops > 0)
				{
					this.numberOfLoops++;
				}
			}
			while (gifData[result] != 0)
			{
				result += (int)gifData[result] + 1;
			}
			result++;
			return result;
		}

		private int ParseHeader(byte[] gifData, int offset)
		{
			if (Encoding.ASCII.GetString(gifData, offset, 3) != "GIF")
			{
				throw new Exception("Not a proper GIF file: missing GIF header");
			}
			return 6;
		}

		private void ParseGifDataStream(byte[] gifData, int offset)
		{
			offset = this.ParseHeader(gifData, offset);
			offset = this.ParseLogicalScreen(gifData, offset);
			while (offset != -1)
			{
				offset = this.ParseBlock(gifData, offset);
			}
		}

		#endregion


		public void CreateGifAnimation(MemoryStream memoryStream)
		{
			{
				this.DeleteFrames();
				byte[] buffer = memoryStream.GetBuffer();
				GifBitmapDecoder gifBitmapDecoder = new GifBitmapDecoder(memoryStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
				this.numberOfFrames = gifBitmapDecoder.Frames.Count;
				// Any parser exception is replaced by FileFormatException, so malformed data
				// surfaces as one exception type.
				try
				{
					this.ParseGif(buffer);
				}
				catch
				{
					throw new FileFormatException("Unable to parse Gif file format.");
				}
				// Frames are matched by index, so frameList must hold at least as many entries as
				// the decoder found. Each frame starts hidden at its own offset with its index as
				// its z-order, so later frames draw over earlier ones that are left visible.
				for (int i = 0; i < gifBitmapDecoder.Frames.Count; i++)
				{
					this.frameList[i].Source = gifBitmapDecoder.Frames[i];
					this.frameList[i].Visibility = Visibility.Hidden;
					this.canvas.Children.Add(this.frameList[i]);
					Canvas.SetLeft(this.frameList[i], (double)this.frameList[i].FrameLeft);
					Canvas.SetTop(this.frameList[i], (double)this.frameList[i].FrameTop);
					Panel.SetZIndex(this.frameList[i], i);
				}//end for
				this.canvas.Height = (double)this.logicalHeight;
				this.canvas.Width = (double)this.logicalWidth;
				this.frameList[0].Visibility = Visibility.Visible;
				// A single-frame image gets no timer and simply stays shown. Without a loop
				// extension the count becomes 1, so the animation plays one pass.
				if (this.frameList.Count > 1)
				{
					if (this.numberOfLoops == -1)
					{
						this.numberOfLoops = 1;
					}
					this.frameTimer = new DispatcherTimer();

					this.frameTimer.Tick += new EventHandler(this.NextFrame);
					this.frameTimer.Interval = new TimeSpan(0, 0, 0, 0, this.frameList[0].FrameDelay * 10);

					this.frameTimer.Start();
				}
			}
		}


		public void StartAnimation()
		{
			if (this.frameTimer == null)
			{
				return;
			}
			// Advances to the next frame at once instead of waiting out the running delay; it does
			// nothing when no timer exists.
			this.NextFrame(null, null);
		}

		#region EventHandlers

		public void NextFrame(object sender, EventArgs e)
		{
			// The timer is restarted only when another frame is scheduled, so an early return
			// leaves the animation frozen on its current frame.
			this.frameTimer.Stop();
			if (this.numberOfFrames == 0)
			{
				return;
			}
			// Disposal codes 2 and above hide the frame being left, while 0 and 1 leave it visible
			// beneath the next frame.
			if (this.frameList[this.frameCounter].DisposalMethod == 2)
			{
				this.frameList[this.frameCounter].Visibility = Visibility.Hidden;
			}
			if (this.frameList[this.frameCounter].DisposalMethod >= 3)
			{
				this.frameList[this.frameCounter].Visibility = Visibility.Hidden;
			}
			this.frameCounter++;
			if (this.frameCounter < this.numberOfFrames)
			{
				this.frameList[this.frameCounter].Visibility = Visibility.Visible;
				this.frameTimer.Interval = new TimeSpan(0, 0, 0, 0, this.frameList[this.frameCounter].FrameDelay * 10);
				this.frameTimer.Start();
				return;
			}
			// After the last frame a finite count is charged one pass; with numberOfLoops 1,
			// currentLoop becomes 1 and playback stops with the final frame still shown.
			if (this.numberOfLoops != 0)
			{
				this.currentLoop++;
			}
			if (this.currentLoop >= this.numberOfLoops && this.numberOfLoops != 0)
			{
				return;
			}
			// Every frame is hidden before restarting, so leftovers from the previous pass do not
			// show under frame 0.
			for (int i = 0; i < this.frameList.Count; i++)
			{
				this.frameList[i].Visibility = Visibility.Hidden;
			}
			this.frameCounter = 0;
			this.frameList[this.frameCounter].Visibility = Visibility.Visible;
			this.frameTimer.Interval = new TimeSpan(0, 0, 0, 0, this.frameList[this.frameCounter].FrameDelay * 10);
			this.frameTimer.Start();
		}

		#endregion
	}
}
