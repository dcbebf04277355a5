/*
 * Lets the user pick an image viewer and an image editor program, each with an optional argument
 * string, in a fixed dialog whose OK and Cancel buttons close it with DialogResult OK or Cancel
 * through their designer settings. The four public properties read and write the text boxes
 * directly, so a caller sets them before ShowDialog to prefill the fields and reads them back
 * afterwards. The two browse handlers only copy a chosen file path into the matching text box.
 */
using System;

using System.Windows.Forms;

using Jp.Co.Elysium.InfiPoints.PtCsLib.Util;

namespace Jp.Co.Elysium.InfiPoints.PtCsLib
{
    public partial class Form_ImageEditor_Setting : Form
    {
        /// <summary>
        /// Returns or replaces the viewer text box contents as typed, with no trimming or check
        /// that the file exists; the other three properties behave the same way for their own
        /// boxes.
        /// </summary>
        public string ViewerAppPath
        {
            get
            {
                return textBox_ViewerApp.Text;
            }
            set
            {
                textBox_ViewerApp.Text = value;
            }
        }

        /// <summary>
        /// The argument text is kept as typed; no %F substitution happens in this form.
        /// </summary>
        public string ViewerAppArgs {
            get
            {
                return textBox_ViewerAppArgs.Text;
            }
            set
            {
                textBox_ViewerAppArgs.Text = value;
            }
        }

        public string EditorAppPath
        {
            get
            {
                return textBox_EditorApp.Text;
            }
            set
            {
                textBox_EditorApp.Text = value;
            }
        }

        public string EditorAppArgs
        {
            get
            {
                return textBox_EditorAppArgs.Text;
            }
            set
            {
                textBox_EditorAppArgs.Text = value;
            }
        }

        /// <summary>
        /// The designer's "[str]..." placeholder texts are replaced only after InitializeComponent
        /// has created the controls; the viewer and editor rows reuse the same three string keys.
        /// </summary>
        public Form_ImageEditor_Setting()
        {
            InitializeComponent();
            // ダイアログ文言の設定
            this.Text = EsLib.LoadString("PointCloud", "EditPointCloudColor", "EditImageSettingDlgTitle");
            button_OK.Text = EsLib.LoadString("Standard", "Dialog", "Ok");
            button_Cancel.Text = EsLib.LoadString("Standard", "Dialog", "Cancel");
            // 画像ビューア設定
            label_ViewerApp.Text = EsLib.LoadString("PointCloud", "EditPointCloudColor", "ViewerApplication");
            button_ReferenceViewerApp.Text = EsLib.LoadString("PointCloud", "EditPointCloudColor", "ReferenceBtn");
            label_ViewerAppArgs.Text = EsLib.LoadString("PointCloud", "EditPointCloudColor", "Arguments");
            label_ViewerAppArgsDesc.Text = EsLib.LoadString("PointCloud", "EditPointCloudColor", "ArgumentsDesc");
            // 画像編集アプリ設定
            label_EditorApp.Text = EsLib.LoadString("PointCloud", "EditPointCloudColor", "EditorApplication");
            button_ReferenceEditorApp.Text = EsLib.LoadString("PointCloud", "EditPointCloudColor", "ReferenceBtn");
            label_EditorAppArgs.Text = EsLib.LoadString("PointCloud", "EditPointCloudColor", "Arguments");
            label_EditorAppArgsDesc.Text = EsLib.LoadString("PointCloud", "EditPointCloudColor", "ArgumentsDesc");
        }

        /// <summary>
        /// 画像ビューアアプリ選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_ReferenceViewerApp_Click(object sender, EventArgs e)
        {
            // The dialog starts from whatever the viewer box currently holds; the box changes only
            // when the user confirms with OK, so cancelling keeps the previous path.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = textBox_ViewerApp.Text;
            openFileDialog.Title = EsLib.LoadString("PointCloud", "EditPointCloudColor", "SelectViewerAppDesc");
            // Executables are the first and default filter, and "All Files" is the fallback.
            openFileDialog.Filter = "Executable file (*.exe)|*.exe|All Files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                textBox_ViewerApp.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// 画像編集アプリ選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_ReferenceEditorApp_Click(object sender, EventArgs e)
        {
            // Same flow as the viewer picker, but bound to the editor box and its own title
            // string.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = textBox_EditorApp.Text;
            openFileDialog.Title = EsLib.LoadString("PointCloud", "EditPointCloudColor", "SelectEditorAppDesc");
            openFileDialog.Filter = "Executable file (*.exe)|*.exe|All Files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                textBox_EditorApp.Text = openFileDialog.FileName;
            }
        }
    }
}
