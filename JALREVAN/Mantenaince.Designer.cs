namespace JALREVAN {

    public partial class Mantenaince {

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.WDTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // WDTimer
            // 
            this.WDTimer.Interval = 1000;
            this.WDTimer.Tick += new System.EventHandler(this.WDTimer_Tick);
            // 
            // Mantenaince
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::JALREVAN.Properties.Resources.fuera_serviciopng;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Mantenaince";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Mantenaince";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Mantenaince_FormClosed);
            this.Click += new System.EventHandler(this.Mantenaince_Click);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Timer WDTimer;
    }

}
