/*
 * Builds and shows a modal dialog with a system icon, word-wrapped text that scrolls when it is
 * too long, and one OK button, and returns the dialog result. The outer table has two rows:
 * content that fills the space and a 58-pixel button strip. The content table has two columns: a
 * 58-pixel icon column and a text column that fills the rest. The label is sized by hand, on each
 * resize of its panel and once when the form is shown, so the panel's AutoScroll can reveal text
 * taller than the visible area.
 */
namespace GalmeZo;

internal static class LargeMessage
{
    public static DialogResult Show(IWin32Window? owner, string title, string text, MessageBoxIcon icon)
    {
        using var form = new Form
        {
            Text = title,
            StartPosition = owner is null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent,
            Width = 880,
            Height = 620,
            MinimizeBox = false,
            MaximizeBox = false,
            FormBorderStyle = FormBorderStyle.FixedDialog,
            Font = new Font("Segoe UI", 12f),
            BackColor = Color.White
        };

        AppImages.ApplyAppIcon(form);
        var layout = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 1,
            RowCount = 2,
            Padding = new Padding(18),
            BackColor = Color.White
        };
        layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 58));
        form.Controls.Add(layout);

        var content = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 2,
            RowCount = 1,
            BackColor = Color.White
        };
        content.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 58));
        content.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        layout.Controls.Add(content, 0, 0);

        // Any value other than Error, Question or Warning, including None, falls back to the
        // Information icon.
        Icon iconValue = icon switch
        {
            MessageBoxIcon.Error => SystemIcons.Error,
            MessageBoxIcon.Question => SystemIcons.Question,
            MessageBoxIcon.Warning => SystemIcons.Warning,
            _ => SystemIcons.Information
        };

        var picture = new PictureBox
        {
            Image = iconValue.ToBitmap(),
            SizeMode = PictureBoxSizeMode.CenterImage,
            Dock = DockStyle.Top,
            Height = 58,
            Margin = new Padding(0, 8, 12, 0)
        };
        content.Controls.Add(picture, 0, 0);

        var textPanel = new Panel
        {
            Dock = DockStyle.Fill,
            AutoScroll = true,
            BackColor = Color.White,
            Margin = new Padding(8, 8, 4, 8)
        };

        var lbl = new Label
        {
            Text = text,
            AutoSize = false,
            Dock = DockStyle.Top,
            Font = new Font("Segoe UI", 13.5f),
            BackColor = Color.White,
            ForeColor = Color.Black,
            Padding = new Padding(0, 0, 10, 0)
        };
        textPanel.Controls.Add(lbl);
        content.Controls.Add(textPanel, 1, 0);

        // Width stays at least 100 pixels. Height is the larger of the panel's height and the
        // measured wrapped text plus 20. For example, a 500-pixel-wide panel gives a 476-pixel
        // label, and if its wrapped text measures 900 pixels the label becomes 920 pixels high, so
        // the panel scrolls.
        textPanel.Resize += (_, _) =>
        {
            lbl.Width = Math.Max(100, textPanel.ClientSize.Width - 24);
            lbl.Height = Math.Max(textPanel.ClientSize.Height, TextRenderer.MeasureText(lbl.Text, lbl.Font, new Size(lbl.Width, 0), TextFormatFlags.WordBreak).Height + 20);
        };

        var ok = new Button
        {
            Text = "OK",
            DialogResult = DialogResult.OK,
            Width = 130,
            Height = 40,
            Anchor = AnchorStyles.Top | AnchorStyles.Right,
            Font = new Font("Segoe UI", 11f)
        };

        var buttonPanel = new Panel
        {
            Dock = DockStyle.Fill,
            BackColor = SystemColors.Control,
            Padding = new Padding(0, 9, 0, 0)
        };
        buttonPanel.Controls.Add(ok);
        // The button sits flush right in the panel's current width, and the right anchor keeps
        // that gap as docking widens the panel.
        ok.Left = buttonPanel.Width - ok.Width;
        ok.Top = 9;
        layout.Controls.Add(buttonPanel, 0, 1);
        form.AcceptButton = ok;
        // Sizing is repeated here so the label fits the panel's final layout even if no later
        // Resize fires, and OK gets the initial focus.
        form.Shown += (_, _) =>
        {
            lbl.Width = Math.Max(100, textPanel.ClientSize.Width - 24);
            lbl.Height = Math.Max(textPanel.ClientSize.Height, TextRenderer.MeasureText(lbl.Text, lbl.Font, new Size(lbl.Width, 0), TextFormatFlags.WordBreak).Height + 20);
            ok.Focus();
        };

        // Without an owner the dialog is shown unowned, matching the CenterScreen choice above.
        return owner is null ? form.ShowDialog() : form.ShowDialog(owner);
    }
}
