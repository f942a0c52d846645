using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows two lines of information (FirstLine above SecondLine) with an OK button.
/// </summary>
internal sealed class InfoDialog : Form
{
    public string FirstLine = string.Empty;
    public string SecondLine = string.Empty;
    private readonly Label label = new Label();

    public InfoDialog()
    {
        this.label.Dock = DockStyle.Fill;
        this.Controls.Add(this.label);
        OkButton.AddTo(this);
        this.ClientSize = new Size(360, 160);
        this.Load += (sender, e) => this.label.Text = this.FirstLine + "\n" + this.SecondLine;
    }
}

/// <summary>
/// Asks for the player's name sent with a record; PlayerName holds it after OK.
/// </summary>
internal sealed class PlayerPickDialog : Form
{
    public string PlayerName = string.Empty;
    private readonly TextBox nameBox = new TextBox();

    public PlayerPickDialog()
    {
        this.nameBox.Dock = DockStyle.Top;
        this.Controls.Add(this.nameBox);
        OkButton.AddTo(this);
        this.ClientSize = new Size(300, 80);
        this.FormClosing += (sender, e) => this.PlayerName = this.nameBox.Text;
    }
}

/// <summary>
/// The OK button along the bottom of a dialog, which Enter presses.
/// </summary>
internal static class OkButton
{
    public static void AddTo(Form form)
    {
        Button ok = new Button();
        ok.Text = "OK";
        ok.DialogResult = DialogResult.OK;
        ok.Dock = DockStyle.Bottom;
        form.Controls.Add(ok);
        form.AcceptButton = ok;
    }
}
