namespace Belrario.Driver.Core.Design
{
    using System.Collections;
    using System.Windows.Forms.Design;

    internal class FilteredControlDesigner : ControlDesigner
    {
        public FilteredControlDesigner()
        {
        }

        /// <summary>
        /// The removed properties are hidden from the designer's property grid only.
        /// </summary>
        protected override void PostFilterProperties(IDictionary Properties)
        {
            Properties.Remove("AllowDrop");
            Properties.Remove("BackgroundImage");
            Properties.Remove("ContextMenu");
            Properties.Remove("FlatStyle");
            Properties.Remove("Image");
            Properties.Remove("ImageAlign");
            Properties.Remove("ImageIndex");
            Properties.Remove("ImageList");
            Properties.Remove("Text");
            Properties.Remove("TextAlign");
        }
    }
}
