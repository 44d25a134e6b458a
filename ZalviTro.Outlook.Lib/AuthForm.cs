/*
 * Shows a sign-in dialog only when the probe call Request.GetEmails(0) returns null, and closes it
 * once the same probe succeeds with the entered credentials. Check is the entry point. The Sign In
 * button or the Enter key runs LoginSubmitted, which rejects empty fields. It then stores the
 * Base64 form of "username:password" in Settings.BasicAuthInfo and repeats the probe. On failure
 * the button is restored and a red status message appears.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Drawing;

namespace ZalviTro.Outlook.Lib {
  public class AuthForm : Form {
    public AuthForm() {
      InitializeComponent();
    }

    /// <summary>
    /// Returns OK without any dialog when the probe already gives a non-null result; otherwise
    /// returns the ShowDialog result and disposes the form.
    /// </summary>
    public static DialogResult Check() {
      if (Request.GetEmails(0) == null) {
        using (var dialog = new AuthForm()) {
          return dialog.ShowDialog();
        }
      }

      return DialogResult.OK;
    }

    private void LoginSubmitted(object sender, EventArgs e) {
      string currUsername = username.Text;
      string currPassword = password.Text;

      if (currUsername.Length == 0) {
        ShowStatusText("Please enter a username.");
        return;
      }

      if (currPassword.Length == 0) {
        ShowStatusText("Please enter a password.");
        return;
      }

      UI.SwapCursorDuring(() => {
        // The original caption is saved so that a failed attempt can put it back.
        string lastLoginText = login_button.Text;

        login_button.Enabled = false;
        login_button.Text = "Authenticating...";

        if (!EstablishConnection(currUsername, currPassword)) {
          ShowStatusText("Invalid credentials. Please try again.");
          login_button.Text = lastLoginText;
          login_button.Enabled = true;
          return;
        }

        Close();
      });
    }

    private void ShowStatusText(string text, Color? color = null) {
      info_label.ForeColor = color ?? Color.Red;
      info_label.Text = text;
    }

    private static bool EstablishConnection(string username, string password) {
      // For user "a" and password "b" this stores Base64 of the bytes of "a:b". The value stays
      // set even when the probe fails.
      Settings.BasicAuthInfo = Convert.ToBase64String(string.Format("{0}:{1}", username, password).ToByteArray());
      return Request.GetEmails(0) != null;
    }

    private void OnKeyPress(Object sender, KeyEventArgs e) {
      switch (e.KeyCode) {
        case Keys.Enter:
          LoginSubmitted(sender, e);
          break;
      }
    }

    #region Event Handlers
    protected override void OnLoad(EventArgs e) {
      base.OnLoad(e);
      // KeyPreview is set in InitializeComponent, so the form gets KeyDown before the text boxes
      // and Enter submits from either field.
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(OnKeyPress);
      login_button.Click += new EventHandler(this.LoginSubmitted);
    }
    #endregion

    #region Designer
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthForm));
      this.username = new TextBox();
      this.username_label = new Label();
      this.password = new TextBox();
      this.password_label = new Label();
      this.info_label = new Label();
      this.login_button = new Button();
      this.SuspendLayout();
      // username
      this.username.Font = new Font("MS Reference Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0)));
      this.username.Location = new Point(100, 79);
      this.username.Name = "username";
      this.username.Size = new Size(300, 27);
      this.username.TabIndex = 0;
      // username_label
      this.username_label.AutoSize = true;
      this.username_label.Font = new Font("MS Reference Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0)));
      this.username_label.ForeColor = Color.FromArgb(((int) (((Byte) (64)))), ((int) (((Byte) (49)))), ((int) (((Byte) (56)))));
      this.username_label.Location = new Point(100, 51);
      this.username_label.Name = "username_label";
      this.username_label.Size = new Size(91, 20);
      this.username_label.TabIndex = 4;
      this.username_label.Text = "Username";
      // password
      this.password.Font = new Font("MS Reference Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0)));
      this.password.Location = new Point(100, 153);
      this.password.Name = "password";
      this.password.PasswordChar = '*';
      this.password.Size = new Size(300, 27);
      this.password.TabIndex = 5;
      // password_label
      this.password_label.AutoSize = true;
      this.password_label.Font = new Font("MS Reference Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0)));
      this.password_label.ForeColor = Color.FromArgb(((int) (((Byte) (64)))), ((int) (((Byte) (49)))), ((int) (((Byte) (56)))));
      this.password_label.Location = new Point(100, 125);
      this.password_label.Name = "password_label";
      this.password_label.Size = new Size(86, 20);
      this.password_label.TabIndex = 6;
      this.password_label.Text = "Password";
      // info_label
      this.info_label.Dock = DockStyle.Fill;
      this.info_label.Font = new Font("MS Reference Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0)));
      this.info_label.ForeColor = Color.FromArgb(((int) (((Byte) (64)))), ((int) (((Byte) (49)))), ((int) (((Byte) (56)))));
      this.info_label.Location = new Point(0, 0);
      this.info_label.MaximumSize = new Size(500, 50);
      this.info_label.Name = "info_label";
      this.info_label.Padding = new Padding(0, 3, 0, 0);
      this.info_label.Size = new Size(484, 50);
      this.info_label.TabIndex = 7;
      this.info_label.Text = "Please enter your ZalviTro credentials.";
      this.info_label.TextAlign = ContentAlignment.MiddleCenter;
      // login_button
      this.login_button.BackColor = Color.FromArgb(((int) (((Byte) (192)))), ((int) (((Byte) (82)))), ((int) (((Byte) (74)))));
      this.login_button.FlatAppearance.BorderSize = 0;
      this.login_button.FlatStyle = FlatStyle.Popup;
      this.login_button.Font = new Font("MS Reference Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0)));
      this.login_button.ForeColor = Color.Ivory;
      this.login_button.Location = new Point(150, 200);
      this.login_button.Margin = new Padding(0);
      this.login_button.Name = "login_button";
      this.login_button.Size = new Size(200, 40);
      this.login_button.TabIndex = 8;
      this.login_button.Text = "Sign In";
      this.login_button.UseVisualStyleBackColor = false;
      // AuthForm
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.ClientSize = new Size(484, 261);
      this.Controls.Add(this.login_button);
      this.Controls.Add(this.info_label);
      this.Controls.Add(this.password_label);
      this.Controls.Add(this.password);
      this.Controls.Add(this.username_label);
      this.Controls.Add(this.username);
      this.FormBorderStyle = FormBorderStyle.FixedSingle;
      this.Icon = ((Icon) (resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AuthForm";
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Authenticate with ZalviTro";
      this.TopMost = true;
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.ComponentModel.IContainer components;
    private TextBox username;
    private TextBox password;
    private Label username_label;
    private Label password_label;
    private Label info_label;
    private Button login_button;
    #endregion
  }
}
