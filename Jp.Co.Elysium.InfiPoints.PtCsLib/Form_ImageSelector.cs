/*
 * Shows the images listed in a JSON info file, whose path comes from an ini setting, and lets the
 * user mark each image as used or not. The constructor loads the setting and then the file, and
 * ends the process with code -1000 if either step fails; otherwise it fills the thumbnail list.
 * Three parallel lists (paths, images, flags) are indexed by SelectedImageIndex, which the list
 * view, the Previous/Next buttons and the check box all share. UpdateWindowState keeps the check
 * box and button states in step with that index. Every way of closing passes through a Yes/No
 * confirmation in FormClosing, which sets exit code 0 after rewriting the file on OK, and 100
 * otherwise.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Jp.Co.Elysium.InfiPoints.PtCsLib.Util;

namespace Jp.Co.Elysium.InfiPoints.PtCsLib
{
    public partial class Form_ImageSelector : Form
    {
        /// <summary>
        /// Starts at 0; the navigation guards keep it within 0..LoadedImages.Count-1.
        /// </summary>
        private int SelectedImageIndex;// 選択中の画像番号

        /// <summary>
        /// iniファイルキー
        /// </summary>
        private static class ConfigKey
        {
            /// <summary>
            /// ImageSelectSectionキー
            /// </summary>
            public const string ImageSelectSection = "ImageSelect";
            /// <summary>
            /// ImageInfoFilePathキー
            /// </summary>
            public const string ImageInfoFilePath = "ImageInfoFilePath";
        }

        #region プロパティ

        /// <summary>
        /// 画像情報ファイルへのパス
        /// </summary>
        private string ImageInfoFile { get; set; }

        /// <summary>
        /// 画像ファイルのパス
        /// </summary>
        private List<string> ImagePaths { get; set; }

        /// <summary>
        /// ロード済みの画像
        /// </summary>
        private List<Image> LoadedImages { get; set; }

        /// <summary>
        /// 各画像を受け入れるか
        /// </summary>
        private List<bool> UseImage { get; set; }

        /// <summary>
        /// 「OK」で終了したかどうか
        ///（「×」で閉じた場合はfalse）
        /// </summary>
        private bool ExitOK { get; set; }

        #endregion

        /// <summary>
        /// 初期化処理
        /// </summary>
        public Form_ImageSelector()
        {
            // Set before anything else, so any close that does not come from the OK button counts
            // as a cancel.
            ExitOK = false;
            InitializeComponent();
            // The info file path comes from the config, so the config must load first.
            if (!LoadConfig())
            {
                Environment.Exit(-1000);
            }
            if (!LoadImageInfoFile())
            {
                Environment.Exit(-1000);
            }
            this.Text = EsLib.LoadString("PointCloud", "ImageSelectDialog", "Title");
            button_OK.Text = EsLib.LoadString("PointCloud", "ImageSelectDialog", "OkBtn");
            button_Cancel.Text = EsLib.LoadString("Standard", "Dialog", "Cancel");
            checkBox_useIImage.Text = EsLib.LoadString("PointCloud", "ImageSelectDialog", "CheckBoxUseThisImage");
            button_Previous.Text = EsLib.LoadString("Standard", "Dialog", "Previous");
            button_Next.Text = EsLib.LoadString("Standard", "Dialog", "Next");
            InitializeForm();
            this.TopMost = true; // 全体にトップで表示する。

            // Runs after InitializeForm so the buttons match index 0: Previous is disabled, and
            // with a single image Next is disabled as well.
            UpdateWindowState();
        }

        #region 処理
        /// <summary>
        /// コンフィグ情報のロード
        /// </summary>
        /// <returns></returns>
        private bool LoadConfig()
        {
            // 画像情報ファイルのフルパス
            ImageInfoFile = "";

            string path = "";
            // path starts as "", so if the read leaves it unchanged the empty check below makes
            // LoadConfig return false.
            EsLib.ReadConfig(ConfigKey.ImageSelectSection, ConfigKey.ImageInfoFilePath, ref path, Program.PtCsLibIniPath);
            ImageInfoFile = path;

            // 設定確認
            if (string.IsNullOrEmpty(ImageInfoFile))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 画像情報のロード
        /// </summary>
        /// <returns></returns>
        private bool LoadImageInfoFile()
        {
            // The three lists are recreated on each call and filled in step, so index i refers to
            // the same image in all three.
            ImagePaths = new List<string>();
            LoadedImages = new List<Image>();
            UseImage = new List<bool>();

            // 画像情報ファイルの読み込み
            // A missing file, or one that is not a JSON object, returns false like an empty one.
            if (!File.Exists(ImageInfoFile))
            {
                return false;
            }

            using (StreamReader sr = File.OpenText(ImageInfoFile))
            {
                using (JsonTextReader jtr = new JsonTextReader(sr))
                {
                    JObject imagesJson = null;
                    try
                    {
                        // A top-level JSON array or scalar gives null through "as", and the check
                        // below treats that like an empty object.
                        imagesJson = JToken.ReadFrom(jtr) as JObject;
                    }
                    catch (JsonReaderException)
                    {
                        // Text that is not JSON leaves imagesJson null.
                    }

                    // 取得件数が0件なら画像が使われてないので処理終了
                    if (imagesJson == null || imagesJson.Count < 1)
                    {
                        // 使用する画像が見つかりません。
                        return false;
                    }

                    // Each property is one image, for example "a.jpg": {"flipY": true, "useImage":
                    // false}; the key is passed as is to Image.FromFile.
                    foreach (var image in imagesJson)
                    {
                        string imagePath = image.Key;
                        Dictionary<string, bool> imageFlags = new Dictionary<string, bool>();
                        // The value must be a JSON object whose members all convert to bool.
                        foreach (var flag in image.Value.ToObject<JObject>())
                        {
                            string flagName = flag.Key;
                            bool flagValue = flag.Value.ToObject<bool>();
                            imageFlags.Add(flagName, flagValue);
                        }
                        // Both flags are required; a missing key raises KeyNotFoundException here,
                        // outside the try below.
                        bool flipY = imageFlags["flipY"];
                        bool useImage = imageFlags["useImage"];

                        // 画像読み込み
                        try
                        {
                            // 画像読み込み
                            Image img = Image.FromFile(imagePath);

                            // 画像を反転
                            if (flipY)
                            {
                                // 左右反転
                                img.RotateFlip(RotateFlipType.Rotate180FlipX);
                            }// if
                            // ロード済み画像一覧に追加
                            LoadedImages.Add(img);
                        }
                        catch
                        {
                            // ファイルがない場合は何もしない
                            continue;
                        }
                        // Reached only when the image loaded, so images that fail to load are left
                        // out of all three lists and also out of the rewritten file.
                        ImagePaths.Add(imagePath);
                        UseImage.Add(useImage);
                    }

                    // 取得件数が0件なら画像が使われてないので処理終了
                    if (LoadedImages.Count < 1)
                    {
                        // 使用する画像が見つかりません。
                        return false;
                    }
                }
            }// using sr

            // True means at least one image loaded, which makes index 0 valid for InitializeForm.
            return true;
        }

        /// <summary>
        /// 画像情報をファイルに書き込む
        /// </summary>
        private void WriteToImageInfoFile()
        {
            // ファイルの内容構成を生成する(画像パスと、受入れ可フラグ)
            JObject json = new JObject();
            // Each path maps straight to its use flag, for example {"a.jpg": false}, not to a
            // flags object; flipY is not written back.
            for (int i = 0; i < ImagePaths.Count; i++)
            {
                json.Add(ImagePaths[i], UseImage[i]);
            }

            // 書き込み
            File.WriteAllText(ImageInfoFile, json.ToString());
        }

        /// <summary>
        /// フォーム初期化(画像登録)
        /// </summary>
        private void InitializeForm()
        {
            // Thumbnails are scaled to 100x100; list item i shows the text i+1 (1, 2, 3...) and
            // image i, matching the order of the lists.
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(100, 100);
            foreach (var img in LoadedImages)
            {
                imageList.Images.Add(img);
            }
            listView_SelectImage.LargeImageList = imageList; // 大きなアイコン
            for (int i = 0; i < LoadedImages.Count; i++)
            {
                listView_SelectImage.Items.Add(new ListViewItem(string.Format("{0}", i + 1), i));
            }

            pictureBox_SelectedImage.Image = LoadedImages[SelectedImageIndex];

            // Setting Checked raises CheckedChanged, which writes the same value back to the same
            // index, so no flag changes.
            checkBox_useIImage.Checked = UseImage[SelectedImageIndex];
        }
        #endregion

        #region イベント処理

        /// <summary>
        /// 一覧の画像選択変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listView_SelectImage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The guard skips moments when nothing is selected; if several items are selected, the
            // first selected index is used.
            if (listView_SelectImage.SelectedIndices.Count > 0)
            {
                int index = listView_SelectImage.SelectedIndices[0];
                pictureBox_SelectedImage.Image = LoadedImages[index];
                SelectedImageIndex = index;

                UpdateWindowState();
            }
        }

        /// <summary>
        /// 「前の画像」を押した時、表示していた画像の一つ前の画像を表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Previous_Click(object sender, EventArgs e)
        {
            // At index 0 the button does nothing; UpdateWindowState has also disabled it there.
            if (SelectedImageIndex > 0)
            {
                SelectedImageIndex--;
                pictureBox_SelectedImage.Image = LoadedImages[SelectedImageIndex];
                // Changing the list selection can raise SelectedIndexChanged, which repeats the
                // same index and picture update.
                SelectTheClickedItem(listView_SelectImage, SelectedImageIndex); //前の画像に移ったらlistview上の画像をアクティブにする

                UpdateWindowState();
            }
        }

        /// <summary>
        /// 「次の画像」を押した時、表示していた画像の次の画像を表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Next_Click(object sender, EventArgs e)
        {
            // Stops at the last image, so the index never passes LoadedImages.Count-1.
            if (SelectedImageIndex < LoadedImages.Count - 1)
            {
                SelectedImageIndex++;
                pictureBox_SelectedImage.Image = LoadedImages[SelectedImageIndex];
                SelectTheClickedItem(listView_SelectImage, SelectedImageIndex);//次の画像に移ったらlistview上の画像をアクティブにする

                UpdateWindowState();
            }
        }

        /// <summary>
        /// クリックした項目にフォーカスを当てる
        /// （移動の時はfocus trueにしない）
        /// </summary>
        /// <param name="list"></param>
        /// <param name="index"></param>
        private void SelectTheClickedItem(ListView list, int index)
        {
            // When moving forward, the old item is deselected before the new one is selected,
            // which leaves a moment with no selection that the SelectedIndexChanged handler skips.
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (i == index)
                {
                    list.Items[i].Selected = true;
                }
                else
                {
                    list.Items[i].Selected = false;
                }
            }
        }

        /// <summary>
        /// ウィンドウの状態ARのを更新する
        /// </summary>
        private void UpdateWindowState()
        {
            // This raises CheckedChanged, which writes the same value back to the current index.
            checkBox_useIImage.Checked = UseImage[SelectedImageIndex];

            // 前へボタン、次へボタンの制御
            if (SelectedImageIndex == 0)
            {
                button_Previous.Enabled = false;
            }
            else
            {
                button_Previous.Enabled = true;
            }
            if (SelectedImageIndex == LoadedImages.Count - 1)
            {
                button_Next.Enabled = false;
            }
            else
            {
                button_Next.Enabled = true;
            }

        }

        /// <summary>
        /// 「撮影画像として読み込む」が変更されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBox_useIImage_CheckedChanged(object sender, EventArgs e)
        {
            // Only the currently shown image's flag changes; the file is written only on a
            // confirmed OK.
            UseImage[SelectedImageIndex] = checkBox_useIImage.Checked;
        }

        /// <summary>
        ///「OK」が押されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_OK_Click(object sender, EventArgs e)
        {
            ExitOK = true;
            Close();
        }

        /// <summary>
        /// 「Cancel」が押されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            ExitOK = false;
            Close();
        }
        #endregion

        /// <summary>
        /// Handles OK, Cancel, the Esc key through CancelButton, and closing from the title bar
        /// alike.
        /// </summary>
        private void Form_ImageSelector_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool exitok = ExitOK;
            // Cleared before the question, so if the user answers No and then closes another way,
            // that close is treated as a cancel.
            ExitOK = false; // アプリケーション終了時の戻り値をサセタイタメ、２重起動しないようにここでfalseにしておく

            string Message = "";
            string Caption = "";
            if (exitok)
            {
                Message = EsLib.LoadString("PointCloud", "ImageSelectDialog", "OkConfirmMessage");
                Caption = EsLib.LoadString("PointCloud", "ImageSelectDialog", "OkConfirmCaption");
            }
            else
            {
                Message = EsLib.LoadString("PointCloud", "ImageSelectDialog", "CancelConfirmMessage");
                Caption = EsLib.LoadString("PointCloud", "ImageSelectDialog", "CancelConfirmCaption");
            }
            // Any answer other than Yes cancels the close and leaves the form open with its
            // current state.
            if (MessageBox.Show(Message, Caption, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }
            if (exitok)
            {
                // 使わない画像の設定を再出力
                WriteToImageInfoFile();
                // Exit code 0 means the flags were confirmed and written.
                Environment.ExitCode = 0;// アプリケーション終了時の戻り値
                return;
            }
            // Exit code 100 means the user confirmed a cancel; the info file is left unchanged.
            Environment.ExitCode = 100;// アプリケーション終了時の戻り値
        }

    }
}
