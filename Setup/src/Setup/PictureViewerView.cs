/*
 * A maximised picture-viewer window whose title is localised through LanguageHelper when it loads.
 */
using Winform.Base.Shared.Views.Base;

namespace Setup
{
    public partial class PictureViewerView : ViewBase
    {
        public PictureViewerView()
        {
            InitializeComponent();
        }

        private void PictureViewerView_Load(object sender, EventArgs e)
        {
            Text = LanguageHelper.GetLang("图片查看器");
        }
    }
}
