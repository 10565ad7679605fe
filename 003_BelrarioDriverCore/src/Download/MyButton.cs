using System;
using System.Windows.Forms;
namespace Belrario.Driver.Core.Download
{
    /// <summary>
    /// 定义非同步点击事件
    /// </summary>
    public class MyButton : System.Windows.Forms.Button
    {
        /// <summary>
        /// 点击事件的委托 替换父类的委托
        /// </summary>
        public new event EventHandler DoubleClick;

        /// <summary>
        /// 此次单击开始时间
        /// </summary>
        private DateTime beginTime;

        /// <summary>
        /// True while waiting for the second click of a pair; the first click only records the
        /// time.
        /// </summary>
        private bool doubleClicked;

        /// <summary>
        /// 初始化单击类
        /// </summary>
        public MyButton()
        {
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (doubleClicked)
            {
                // A second click later than the system double-click time starts a new pair from
                // that click. DoubleClick is raised only if a handler is attached.
                if ((DateTime.Now - beginTime).TotalMilliseconds < SystemInformation.DoubleClickTime)
                {
                    DoubleClick?.Invoke(this, e);
                    doubleClicked = false;
                }
                else
                {
                    beginTime = DateTime.Now;
                }
            }
            else
            {
                doubleClicked = true;
                beginTime = DateTime.Now;
            }

        }

    }

}
