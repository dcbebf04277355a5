using Jp.Co.Elysium.InfiPoints.PtCsLib.Util;

namespace Jp.Co.Elysium.InfiPoints.PtCsLib
{
    partial class Form_ImageSelector
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.listView_SelectImage = new System.Windows.Forms.ListView();
            this.pictureBox_SelectedImage = new System.Windows.Forms.PictureBox();
            this.button_Previous = new System.Windows.Forms.Button();
            this.button_Next = new System.Windows.Forms.Button();
            this.checkBox_useIImage = new System.Windows.Forms.CheckBox();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.label_Line = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_SelectedImage)).BeginInit();
            this.SuspendLayout();
            // 
            // listView_SelectImage
            // 
            this.listView_SelectImage.HideSelection = false;
            this.listView_SelectImage.Location = new System.Drawing.Point(12, 12);
            this.listView_SelectImage.Name = "listView_SelectImage";
            this.listView_SelectImage.Size = new System.Drawing.Size(181, 465);
            this.listView_SelectImage.TabIndex = 0;
            this.listView_SelectImage.UseCompatibleStateImageBehavior = false;
            this.listView_SelectImage.SelectedIndexChanged += new System.EventHandler(this.listView_SelectImage_SelectedIndexChanged);
            // 
            // pictureBox_SelectedImage
            // 
            this.pictureBox_SelectedImage.Location = new System.Drawing.Point(214, 12);
            this.pictureBox_SelectedImage.Name = "pictureBox_SelectedImage";
            this.pictureBox_SelectedImage.Size = new System.Drawing.Size(420, 436);
            this.pictureBox_SelectedImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_SelectedImage.TabIndex = 1;
            this.pictureBox_SelectedImage.TabStop = false;
            // 
            // button_Previous
            // 
            this.button_Previous.Location = new System.Drawing.Point(333, 454);
            this.button_Previous.Name = "button_Previous";
            this.button_Previous.Size = new System.Drawing.Size(75, 23);
            this.button_Previous.TabIndex = 2;
            this.button_Previous.Text = "Previous";
            this.button_Previous.UseVisualStyleBackColor = true;
            this.button_Previous.Click += new System.EventHandler(this.button_Previous_Click);
            // 
            // button_Next
            // 
            this.button_Next.Location = new System.Drawing.Point(414, 454);
            this.button_Next.Name = "button_Next";
            this.button_Next.Size = new System.Drawing.Size(75, 23);
            this.button_Next.TabIndex = 3;
            this.button_Next.Text = "Next";
            this.button_Next.UseVisualStyleBackColor = true;
            this.button_Next.Click += new System.EventHandler(this.button_Next_Click);
            // 
            // checkBox_useIImage
            // 
            this.checkBox_useIImage.AutoSize = true;
            this.checkBox_useIImage.Location = new System.Drawing.Point(520, 457);
            this.checkBox_useIImage.Name = "checkBox_useIImage";
            this.checkBox_useIImage.Size = new System.Drawing.Size(118, 16);
            this.checkBox_useIImage.TabIndex = 4;
            this.checkBox_useIImage.Text = "Use this image";
            this.checkBox_useIImage.UseVisualStyleBackColor = true;
            this.checkBox_useIImage.CheckedChanged += new System.EventHandler(this.checkBox_useIImage_CheckedChanged);
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(489, 496);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 5;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Location = new System.Drawing.Point(570, 496);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 6;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // label_Line
            // 
            this.label_Line.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label_Line.Location = new System.Drawing.Point(10, 490);
            this.label_Line.Name = "label_Line";
            this.label_Line.Size = new System.Drawing.Size(640, 2);
            this.label_Line.TabIndex = 7;
            // 
            // Form_ImageSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(654, 524);
            this.Controls.Add(this.label_Line);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.checkBox_useIImage);
            this.Controls.Add(this.button_Next);
            this.Controls.Add(this.button_Previous);
            this.Controls.Add(this.pictureBox_SelectedImage);
            this.Controls.Add(this.listView_SelectImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Form_ImageSelector";
            this.Text = "Check Images to adopt";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_ImageSelector_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_SelectedImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private System.Windows.Forms.ListView listView_SelectImage;
        private System.Windows.Forms.PictureBox pictureBox_SelectedImage;
        private System.Windows.Forms.Button button_Previous;
        private System.Windows.Forms.Button button_Next;
        private System.Windows.Forms.CheckBox checkBox_useIImage;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Label label_Line;
    }
}
