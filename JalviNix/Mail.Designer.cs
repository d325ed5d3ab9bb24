namespace JalviNix
{
    partial class Mail
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelFrom = new System.Windows.Forms.Label();
            this.labelTo = new System.Windows.Forms.Label();
            this.labelSubject = new System.Windows.Forms.Label();
            this.labelDate = new System.Windows.Forms.Label();
            this.labelAttachments = new System.Windows.Forms.Label();
            this.textFrom = new System.Windows.Forms.TextBox();
            this.textTo = new System.Windows.Forms.TextBox();
            this.textSubject = new System.Windows.Forms.TextBox();
            this.textDate = new System.Windows.Forms.TextBox();
            this.textBody = new System.Windows.Forms.TextBox();
            this.listAttachments = new System.Windows.Forms.ListBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelFrom
            // 
            this.labelFrom.Location = new System.Drawing.Point(8, 11);
            this.labelFrom.Name = "labelFrom";
            this.labelFrom.Size = new System.Drawing.Size(70, 17);
            this.labelFrom.Text = "FROM";
            // 
            // labelTo
            // 
            this.labelTo.Location = new System.Drawing.Point(8, 39);
            this.labelTo.Name = "labelTo";
            this.labelTo.Size = new System.Drawing.Size(70, 17);
            this.labelTo.Text = "TO";
            // 
            // labelSubject
            // 
            this.labelSubject.Location = new System.Drawing.Point(8, 67);
            this.labelSubject.Name = "labelSubject";
            this.labelSubject.Size = new System.Drawing.Size(70, 17);
            this.labelSubject.Text = "SUBJECT";
            // 
            // labelDate
            // 
            this.labelDate.Location = new System.Drawing.Point(8, 95);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(70, 17);
            this.labelDate.Text = "DATE/TIME";
            // 
            // labelAttachments
            // 
            this.labelAttachments.Location = new System.Drawing.Point(8, 432);
            this.labelAttachments.Name = "labelAttachments";
            this.labelAttachments.Size = new System.Drawing.Size(90, 17);
            this.labelAttachments.Text = "Attachments";
            // 
            // textFrom
            // 
            this.textFrom.Location = new System.Drawing.Point(100, 8);
            this.textFrom.Name = "textFrom";
            this.textFrom.ReadOnly = true;
            this.textFrom.Size = new System.Drawing.Size(500, 20);
            this.textFrom.TabIndex = 0;
            // 
            // textTo
            // 
            this.textTo.Location = new System.Drawing.Point(100, 36);
            this.textTo.Name = "textTo";
            this.textTo.ReadOnly = true;
            this.textTo.Size = new System.Drawing.Size(500, 20);
            this.textTo.TabIndex = 1;
            // 
            // textSubject
            // 
            this.textSubject.Location = new System.Drawing.Point(100, 64);
            this.textSubject.Name = "textSubject";
            this.textSubject.ReadOnly = true;
            this.textSubject.Size = new System.Drawing.Size(500, 20);
            this.textSubject.TabIndex = 2;
            // 
            // textDate
            // 
            this.textDate.Location = new System.Drawing.Point(100, 92);
            this.textDate.Name = "textDate";
            this.textDate.ReadOnly = true;
            this.textDate.Size = new System.Drawing.Size(500, 20);
            this.textDate.TabIndex = 3;
            // 
            // textBody
            // 
            this.textBody.BackColor = System.Drawing.Color.White;
            this.textBody.Location = new System.Drawing.Point(8, 122);
            this.textBody.Multiline = true;
            this.textBody.Name = "textBody";
            this.textBody.ReadOnly = true;
            this.textBody.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBody.Size = new System.Drawing.Size(592, 300);
            this.textBody.TabIndex = 4;
            // 
            // listAttachments
            // 
            this.listAttachments.Location = new System.Drawing.Point(100, 432);
            this.listAttachments.Name = "listAttachments";
            this.listAttachments.Size = new System.Drawing.Size(500, 56);
            this.listAttachments.TabIndex = 5;
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.White;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.ForeColor = System.Drawing.Color.FromArgb(67, 130, 197);
            this.btnClose.Location = new System.Drawing.Point(495, 496);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(105, 31);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = false;
            // 
            // Mail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(610, 537);
            this.Controls.Add(this.labelFrom);
            this.Controls.Add(this.labelTo);
            this.Controls.Add(this.labelSubject);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.labelAttachments);
            this.Controls.Add(this.textFrom);
            this.Controls.Add(this.textTo);
            this.Controls.Add(this.textSubject);
            this.Controls.Add(this.textDate);
            this.Controls.Add(this.textBody);
            this.Controls.Add(this.listAttachments);
            this.Controls.Add(this.btnClose);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Mail";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label labelFrom;
        private System.Windows.Forms.Label labelTo;
        private System.Windows.Forms.Label labelSubject;
        private System.Windows.Forms.Label labelDate;
        private System.Windows.Forms.Label labelAttachments;
        private System.Windows.Forms.TextBox textFrom;
        private System.Windows.Forms.TextBox textTo;
        private System.Windows.Forms.TextBox textSubject;
        private System.Windows.Forms.TextBox textDate;
        private System.Windows.Forms.TextBox textBody;
        private System.Windows.Forms.ListBox listAttachments;
        private System.Windows.Forms.Button btnClose;
    }
}
