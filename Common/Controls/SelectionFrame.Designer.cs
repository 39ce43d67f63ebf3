namespace Common.Controls
{
	partial class SelectionFrame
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.mGripMove = new System.Windows.Forms.PictureBox();
			this.mLeftTop = new System.Windows.Forms.Label();
			this.mRightBottom = new System.Windows.Forms.Label();
			this.mRightTop = new System.Windows.Forms.Label();
			this.mLeftBottom = new System.Windows.Forms.Label();
			this.mBottom = new System.Windows.Forms.Label();
			this.mTop = new System.Windows.Forms.Label();
			this.mRight = new System.Windows.Forms.Label();
			this.mLeft = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mGripMove)).BeginInit();
			this.SuspendLayout();
			// 
			// mGripMove
			// 
			this.mGripMove.Cursor = System.Windows.Forms.Cursors.Hand;
			this.mGripMove.Image = global::Common.Properties.Resources.MoveIcon;
			this.mGripMove.InitialImage = null;
			this.mGripMove.Location = new System.Drawing.Point(0, 0);
			this.mGripMove.Margin = new System.Windows.Forms.Padding(0);
			this.mGripMove.Name = "mGripMove";
			this.mGripMove.Size = new System.Drawing.Size(15, 15);
			this.mGripMove.TabIndex = 0;
			this.mGripMove.TabStop = false;
			this.mGripMove.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseDown);
			this.mGripMove.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseMove);
			this.mGripMove.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseUp);
			// 
			// mLeftTop
			// 
			this.mLeftTop.BackColor = System.Drawing.SystemColors.Highlight;
			this.mLeftTop.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			this.mLeftTop.Location = new System.Drawing.Point(0, 16);
			this.mLeftTop.Name = "mLeftTop";
			this.mLeftTop.Size = new System.Drawing.Size(3, 3);
			this.mLeftTop.TabIndex = 1;
			this.mLeftTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseDown);
			this.mLeftTop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseMove);
			this.mLeftTop.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseUp);
			// 
			// mRightBottom
			// 
			this.mRightBottom.BackColor = System.Drawing.SystemColors.Highlight;
			this.mRightBottom.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			this.mRightBottom.Location = new System.Drawing.Point(65, 58);
			this.mRightBottom.Name = "mRightBottom";
			this.mRightBottom.Size = new System.Drawing.Size(3, 3);
			this.mRightBottom.TabIndex = 2;
			this.mRightBottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseDown);
			this.mRightBottom.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseMove);
			this.mRightBottom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseUp);
			// 
			// mRightTop
			// 
			this.mRightTop.BackColor = System.Drawing.SystemColors.Highlight;
			this.mRightTop.Cursor = System.Windows.Forms.Cursors.SizeNESW;
			this.mRightTop.Location = new System.Drawing.Point(64, 17);
			this.mRightTop.Name = "mRightTop";
			this.mRightTop.Size = new System.Drawing.Size(3, 3);
			this.mRightTop.TabIndex = 3;
			this.mRightTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseDown);
			this.mRightTop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseMove);
			this.mRightTop.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseUp);
			// 
			// mLeftBottom
			// 
			this.mLeftBottom.BackColor = System.Drawing.SystemColors.Highlight;
			this.mLeftBottom.Cursor = System.Windows.Forms.Cursors.SizeNESW;
			this.mLeftBottom.Location = new System.Drawing.Point(1, 60);
			this.mLeftBottom.Name = "mLeftBottom";
			this.mLeftBottom.Size = new System.Drawing.Size(3, 3);
			this.mLeftBottom.TabIndex = 4;
			this.mLeftBottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseDown);
			this.mLeftBottom.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseMove);
			this.mLeftBottom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseUp);
			// 
			// mBottom
			// 
			this.mBottom.BackColor = System.Drawing.SystemColors.Highlight;
			this.mBottom.Cursor = System.Windows.Forms.Cursors.SizeNS;
			this.mBottom.Location = new System.Drawing.Point(33, 59);
			this.mBottom.Name = "mBottom";
			this.mBottom.Size = new System.Drawing.Size(3, 3);
			this.mBottom.TabIndex = 5;
			this.mBottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseDown);
			this.mBottom.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseMove);
			this.mBottom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseUp);
			// 
			// mTop
			// 
			this.mTop.BackColor = System.Drawing.SystemColors.Highlight;
			this.mTop.Cursor = System.Windows.Forms.Cursors.SizeNS;
			this.mTop.Location = new System.Drawing.Point(31, 15);
			this.mTop.Name = "mTop";
			this.mTop.Size = new System.Drawing.Size(3, 3);
			this.mTop.TabIndex = 6;
			this.mTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseDown);
			this.mTop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseMove);
			this.mTop.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseUp);
			// 
			// mRight
			// 
			this.mRight.BackColor = System.Drawing.SystemColors.Highlight;
			this.mRight.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.mRight.Location = new System.Drawing.Point(64, 38);
			this.mRight.Name = "mRight";
			this.mRight.Size = new System.Drawing.Size(3, 3);
			this.mRight.TabIndex = 7;
			this.mRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseDown);
			this.mRight.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseMove);
			this.mRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseUp);
			// 
			// mLeft
			// 
			this.mLeft.BackColor = System.Drawing.SystemColors.Highlight;
			this.mLeft.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.mLeft.Location = new System.Drawing.Point(0, 38);
			this.mLeft.Name = "mLeft";
			this.mLeft.Size = new System.Drawing.Size(3, 3);
			this.mLeft.TabIndex = 8;
			this.mLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseDown);
			this.mLeft.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseMove);
			this.mLeft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Grip_MouseUp);
			// 
			// SelectionFrame
			// 
			this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(116, 80);
			this.ControlBox = false;
			this.Controls.Add(this.mLeft);
			this.Controls.Add(this.mRight);
			this.Controls.Add(this.mTop);
			this.Controls.Add(this.mBottom);
			this.Controls.Add(this.mLeftBottom);
			this.Controls.Add(this.mRightTop);
			this.Controls.Add(this.mRightBottom);
			this.Controls.Add(this.mLeftTop);
			this.Controls.Add(this.mGripMove);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "SelectionFrame";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			((System.ComponentModel.ISupportInitialize)(this.mGripMove)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.PictureBox mGripMove;
		private System.Windows.Forms.Label mLeftTop;
		private System.Windows.Forms.Label mRightBottom;
		private System.Windows.Forms.Label mRightTop;
		private System.Windows.Forms.Label mLeftBottom;
		private System.Windows.Forms.Label mBottom;
		private System.Windows.Forms.Label mTop;
		private System.Windows.Forms.Label mRight;
		private System.Windows.Forms.Label mLeft;
	}
}
