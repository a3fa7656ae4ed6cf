using System.Windows.Forms;

namespace Suporte
{
    // Aviso mostrado antes de cada conexão remota
    public class Confirmacao : Form
    {
        private System.Windows.Forms.Label lblMensagem;
        private System.Windows.Forms.Button btnOk;

        public Confirmacao()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblMensagem = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMensagem
            // 
            this.lblMensagem.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMensagem.Location = new System.Drawing.Point(12, 12);
            this.lblMensagem.Name = "lblMensagem";
            this.lblMensagem.Size = new System.Drawing.Size(360, 80);
            this.lblMensagem.TabIndex = 0;
            this.lblMensagem.Text = "Durante o atendimento, o técnico terá acesso a este computador.\r\n\r\nClique em OK para iniciar a conexão remota.";
            // 
            // btnOk
            // 
            this.btnOk.BackColor = System.Drawing.Color.SteelBlue;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.ForeColor = System.Drawing.Color.White;
            this.btnOk.Location = new System.Drawing.Point(147, 100);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(90, 30);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = false;
            // 
            // Confirmacao
            // 
            this.AcceptButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(384, 142);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblMensagem);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Confirmacao";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Suporte Valmelor";
            this.ResumeLayout(false);
        }
    }
}
