/*
 * Fixed dialog showing the application's product name and version, with a link that opens
 * Globals.domainName through clsProxy.OpenPage; OK or Enter closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Product name, version and a link to the gateway's site.
    /// </summary>
    public class AboutBox : Form
    {
        private Label lblProductName;
        private Label lblVersion;
        private LinkLabel lnkWebsite;
        private Button btnOK;

        public AboutBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblProductName = new Label { Name = "lblProductName", Text = Application.ProductName, Location = new Point(20, 20), AutoSize = true, Font = new Font(FontFamily.GenericSansSerif, 12F, FontStyle.Bold) };
            lblVersion = new Label { Name = "lblVersion", Text = "Version " + Application.ProductVersion, Location = new Point(20, 50), AutoSize = true };
            lnkWebsite = new LinkLabel { Name = "lnkWebsite", Text = Globals.domainName, Location = new Point(20, 75), AutoSize = true };
            btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(215, 105) };
            lnkWebsite.LinkClicked += delegate { clsProxy.OpenPage(Globals.domainName); };
            btnOK.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { lblProductName, lblVersion, lnkWebsite, btnOK });
            Name = "AboutBox";
            Text = "About " + Application.ProductName;
            AcceptButton = btnOK;
            ClientSize = new Size(310, 145);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
