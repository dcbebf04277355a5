namespace Jp.Co.Elysium.InfiPoints.PtCsLib
{
    partial class Form_ImageEditor_Setting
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
            this.label_ViewerApp = new System.Windows.Forms.Label();
            this.textBox_ViewerApp = new System.Windows.Forms.TextBox();
            this.label_EditorApp = new System.Windows.Forms.Label();
            this.textBox_EditorApp = new System.Windows.Forms.TextBox();
            this.button_ReferenceViewerApp = new System.Windows.Forms.Button();
            this.button_ReferenceEditorApp = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.label_ViewerAppArgs = new System.Windows.Forms.Label();
            this.textBox_ViewerAppArgs = new System.Windows.Forms.TextBox();
            this.label_ViewerAppArgsDesc = new System.Windows.Forms.Label();
            this.label_EditorAppArgsDesc = new System.Windows.Forms.Label();
            this.textBox_EditorAppArgs = new System.Windows.Forms.TextBox();
            this.label_EditorAppArgs = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_ViewerApp
            // 
            this.label_ViewerApp.AutoSize = true;
            this.label_ViewerApp.Location = new System.Drawing.Point(12, 11);
            this.label_ViewerApp.Name = "label_ViewerApp";
            this.label_ViewerApp.Size = new System.Drawing.Size(64, 12);
            this.label_ViewerApp.TabIndex = 2;
            this.label_ViewerApp.Text = "[str]Viewer:";
            // 
            // textBox_ViewerApp
            // 
            this.textBox_ViewerApp.Location = new System.Drawing.Point(82, 8);
            this.textBox_ViewerApp.Name = "textBox_ViewerApp";
            this.textBox_ViewerApp.Size = new System.Drawing.Size(281, 19);
            this.textBox_ViewerApp.TabIndex = 3;
            // 
            // label_EditorApp
            // 
            this.label_EditorApp.AutoSize = true;
            this.label_EditorApp.Location = new System.Drawing.Point(12, 83);
            this.label_EditorApp.Name = "label_EditorApp";
            this.label_EditorApp.Size = new System.Drawing.Size(59, 12);
            this.label_EditorApp.TabIndex = 8;
            this.label_EditorApp.Text = "[str]Editor:";
            // 
            // textBox_EditorApp
            // 
            this.textBox_EditorApp.Location = new System.Drawing.Point(82, 80);
            this.textBox_EditorApp.Name = "textBox_EditorApp";
            this.textBox_EditorApp.Size = new System.Drawing.Size(281, 19);
            this.textBox_EditorApp.TabIndex = 9;
            // 
            // button_ReferenceViewerApp
            // 
            this.button_ReferenceViewerApp.Location = new System.Drawing.Point(381, 6);
            this.button_ReferenceViewerApp.Name = "button_ReferenceViewerApp";
            this.button_ReferenceViewerApp.Size = new System.Drawing.Size(75, 23);
            this.button_ReferenceViewerApp.TabIndex = 4;
            this.button_ReferenceViewerApp.Text = "[str]ref...";
            this.button_ReferenceViewerApp.UseVisualStyleBackColor = true;
            this.button_ReferenceViewerApp.Click += new System.EventHandler(this.button_ReferenceViewerApp_Click);
            // 
            // button_ReferenceEditorApp
            // 
            this.button_ReferenceEditorApp.Location = new System.Drawing.Point(381, 78);
            this.button_ReferenceEditorApp.Name = "button_ReferenceEditorApp";
            this.button_ReferenceEditorApp.Size = new System.Drawing.Size(75, 23);
            this.button_ReferenceEditorApp.TabIndex = 10;
            this.button_ReferenceEditorApp.Text = "[str]ref...";
            this.button_ReferenceEditorApp.UseVisualStyleBackColor = true;
            this.button_ReferenceEditorApp.Click += new System.EventHandler(this.button_ReferenceEditorApp_Click);
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(301, 153);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 0;
            this.button_OK.Text = "[str]OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(382, 153);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 1;
            this.button_Cancel.Text = "[str]Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // label_ViewerAppArgs
            // 
            this.label_ViewerAppArgs.AutoSize = true;
            this.label_ViewerAppArgs.Location = new System.Drawing.Point(35, 36);
            this.label_ViewerAppArgs.Name = "label_ViewerAppArgs";
            this.label_ViewerAppArgs.Size = new System.Drawing.Size(125, 12);
            this.label_ViewerAppArgs.TabIndex = 5;
            this.label_ViewerAppArgs.Text = "[str]Arguments (option)";
            // 
            // textBox_ViewerAppArgs
            // 
            this.textBox_ViewerAppArgs.Location = new System.Drawing.Point(147, 33);
            this.textBox_ViewerAppArgs.Name = "textBox_ViewerAppArgs";
            this.textBox_ViewerAppArgs.Size = new System.Drawing.Size(309, 19);
            this.textBox_ViewerAppArgs.TabIndex = 6;
            // 
            // label_ViewerAppArgsDesc
            // 
            this.label_ViewerAppArgsDesc.AutoSize = true;
            this.label_ViewerAppArgsDesc.Location = new System.Drawing.Point(145, 55);
            this.label_ViewerAppArgsDesc.Name = "label_ViewerAppArgsDesc";
            this.label_ViewerAppArgsDesc.Size = new System.Drawing.Size(138, 12);
            this.label_ViewerAppArgsDesc.TabIndex = 7;
            this.label_ViewerAppArgsDesc.Text = "[str](%F = Image file path)";
            // 
            // label_EditorAppArgsDesc
            // 
            this.label_EditorAppArgsDesc.AutoSize = true;
            this.label_EditorAppArgsDesc.Location = new System.Drawing.Point(145, 127);
            this.label_EditorAppArgsDesc.Name = "label_EditorAppArgsDesc";
            this.label_EditorAppArgsDesc.Size = new System.Drawing.Size(138, 12);
            this.label_EditorAppArgsDesc.TabIndex = 13;
            this.label_EditorAppArgsDesc.Text = "[str](%F = Image file path)";
            // 
            // textBox_EditorAppArgs
            // 
            this.textBox_EditorAppArgs.Location = new System.Drawing.Point(147, 105);
            this.textBox_EditorAppArgs.Name = "textBox_EditorAppArgs";
            this.textBox_EditorAppArgs.Size = new System.Drawing.Size(309, 19);
            this.textBox_EditorAppArgs.TabIndex = 12;
            // 
            // label_EditorAppArgs
            // 
            this.label_EditorAppArgs.AutoSize = true;
            this.label_EditorAppArgs.Location = new System.Drawing.Point(35, 108);
            this.label_EditorAppArgs.Name = "label_EditorAppArgs";
            this.label_EditorAppArgs.Size = new System.Drawing.Size(125, 12);
            this.label_EditorAppArgs.TabIndex = 11;
            this.label_EditorAppArgs.Text = "[str]Arguments (option)";
            // 
            // Form_ImageEditor_Setting
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(469, 188);
            this.Controls.Add(this.label_EditorAppArgsDesc);
            this.Controls.Add(this.textBox_EditorAppArgs);
            this.Controls.Add(this.label_EditorAppArgs);
            this.Controls.Add(this.label_ViewerAppArgsDesc);
            this.Controls.Add(this.textBox_ViewerAppArgs);
            this.Controls.Add(this.label_ViewerAppArgs);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_ReferenceEditorApp);
            this.Controls.Add(this.button_ReferenceViewerApp);
            this.Controls.Add(this.textBox_EditorApp);
            this.Controls.Add(this.label_EditorApp);
            this.Controls.Add(this.textBox_ViewerApp);
            this.Controls.Add(this.label_ViewerApp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_ImageEditor_Setting";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "[str]Setting";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_ViewerApp;
        private System.Windows.Forms.TextBox textBox_ViewerApp;
        private System.Windows.Forms.Label label_EditorApp;
        private System.Windows.Forms.TextBox textBox_EditorApp;
        private System.Windows.Forms.Button button_ReferenceViewerApp;
        private System.Windows.Forms.Button button_ReferenceEditorApp;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Label label_ViewerAppArgs;
        private System.Windows.Forms.TextBox textBox_ViewerAppArgs;
        private System.Windows.Forms.Label label_ViewerAppArgsDesc;
        private System.Windows.Forms.Label label_EditorAppArgsDesc;
        private System.Windows.Forms.TextBox textBox_EditorAppArgs;
        private System.Windows.Forms.Label label_EditorAppArgs;
    }
}
