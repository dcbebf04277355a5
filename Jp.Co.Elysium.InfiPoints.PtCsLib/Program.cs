using System;
using System.IO;
using System.Windows.Forms;

using Jp.Co.Elysium.InfiPoints.PtCsLib.Util;

namespace Jp.Co.Elysium.InfiPoints.PtCsLib
{
    /// <summary>
    /// 起動処理: opens the dialog named by the one argument
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 画像編集アプリ設定のiniファイルセクション
        /// </summary>
        private const string ImageEditorSection = "ImageEditor";

        /// <summary>
        /// PtCsLib.ini beside the executable
        /// </summary>
        public static string PtCsLibIniPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PtCsLib.ini");

        [STAThread]
        static int Main(string[] args)
        {
            switch (args.Length == 1 ? args[0] : null)
            {
                case "ImageSelector":
                    // The form sets the exit code: 0 saved, 100 cancelled; it ends the process
                    // itself with -1000 when the settings or images are missing.
                    Application.Run(new Form_ImageSelector());
                    return Environment.ExitCode;
                case "ImageEditorSetting":
                    return ShowImageEditorSetting();
                default:
                    Console.Error.WriteLine("usage: PtCsLib.exe ImageSelector|ImageEditorSetting");
                    return 1;
            }
        }

        /// <summary>
        /// 画像編集アプリ設定: shows the values of the ini and, on OK, writes them back
        /// </summary>
        private static int ShowImageEditorSetting()
        {
            string viewerAppPath = "", viewerAppArgs = "", editorAppPath = "", editorAppArgs = "";
            EsLib.ReadConfig(ImageEditorSection, "ViewerAppPath", ref viewerAppPath, PtCsLibIniPath);
            EsLib.ReadConfig(ImageEditorSection, "ViewerAppArgs", ref viewerAppArgs, PtCsLibIniPath);
            EsLib.ReadConfig(ImageEditorSection, "EditorAppPath", ref editorAppPath, PtCsLibIniPath);
            EsLib.ReadConfig(ImageEditorSection, "EditorAppArgs", ref editorAppArgs, PtCsLibIniPath);
            using (var form = new Form_ImageEditor_Setting
            {
                ViewerAppPath = viewerAppPath,
                ViewerAppArgs = viewerAppArgs,
                EditorAppPath = editorAppPath,
                EditorAppArgs = editorAppArgs,
            })
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return 100;
                }
                EsLib.WriteConfig(ImageEditorSection, "ViewerAppPath", form.ViewerAppPath, PtCsLibIniPath);
                EsLib.WriteConfig(ImageEditorSection, "ViewerAppArgs", form.ViewerAppArgs, PtCsLibIniPath);
                EsLib.WriteConfig(ImageEditorSection, "EditorAppPath", form.EditorAppPath, PtCsLibIniPath);
                EsLib.WriteConfig(ImageEditorSection, "EditorAppArgs", form.EditorAppArgs, PtCsLibIniPath);
                return 0;
            }
        }
    }
}
