/*
 * Modal list picker. The caller fills Items, and optionally the title, before ShowDialog; the Load
 * handler copies the items into the list box and preselects the first one. OK, a double click or
 * Enter records the chosen index and text and closes the dialog with OK. Callers read
 * SelectedIndex, SelectedItem and DialogResult afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class SelectionDialog : Form
{
	public List<string> Items;

	/// <summary>
	/// Stays -1 until OK is pressed with a row selected; SelectedItem stays null in that case.
	/// </summary>
	public int SelectedIndex;

	public string SelectedItem;

	public string Title;

	private IContainer components;

	private ListBox listBoxSelect;

	private Button buttonOK;

	private Button buttonCancel;

	public SelectionDialog()
	{
		InitializeComponent();
		Items = new List<string>();
		SelectedIndex = -1;
	}

	private void SelectionDialog_Load(object sender, EventArgs e)
	{
		for (int i = 0; i < Items.Count; i++)
		{
			listBoxSelect.Items.Add(Items[i]);
		}
		if (listBoxSelect.Items.Count > 0)
		{
			listBoxSelect.SelectedIndex = 0;
		}
		Text = Title;
		buttonOK.Text = "OK";
		buttonCancel.Text = "CANCEL";
		AccessibleName = Text;
	}

	public void SetTitle(string title)
	{
		Title = title;
	}

	private void buttonCancel_Click(object sender, EventArgs e)
	{
		base.DialogResult = DialogResult.Cancel;
	}

	private void buttonOK_Click(object sender, EventArgs e)
	{
		SelectedIndex = listBoxSelect.SelectedIndex;
		if (SelectedIndex > -1)
		{
			// Read from Items, not from the list box, so Items must not change while the dialog is
			// open.
			SelectedItem = Items[SelectedIndex];
		}
		base.DialogResult = DialogResult.OK;
	}

	private void listBoxSelect_MouseDoubleClick(object sender, MouseEventArgs e)
	{
		buttonOK_Click(null, null);
	}

	private void listBoxSelect_KeyPress(object sender, KeyPressEventArgs e)
	{
		if (e.KeyChar == '\r')
		{
			buttonOK_Click(null, null);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		listBoxSelect = new ListBox();
		buttonOK = new Button();
		buttonCancel = new Button();
		SuspendLayout();
		listBoxSelect.BackColor = Color.Black;
		listBoxSelect.Font = new Font("MS UI Gothic", 30f, FontStyle.Regular, GraphicsUnit.Point, 128);
		listBoxSelect.ForeColor = Color.White;
		listBoxSelect.FormattingEnabled = true;
		listBoxSelect.ItemHeight = 40;
		listBoxSelect.Location = new Point(12, 12);
		listBoxSelect.Name = "listBoxSelect";
		listBoxSelect.Size = new Size(589, 364);
		listBoxSelect.TabIndex = 0;
		listBoxSelect.MouseDoubleClick += listBoxSelect_MouseDoubleClick;
		listBoxSelect.KeyPress += listBoxSelect_KeyPress;
		buttonOK.FlatStyle = FlatStyle.Flat;
		buttonOK.Font = new Font("MS UI Gothic", 30f, FontStyle.Regular, GraphicsUnit.Point, 128);
		buttonOK.ForeColor = Color.White;
		buttonOK.Location = new Point(12, 395);
		buttonOK.Name = "buttonOK";
		buttonOK.Size = new Size(264, 64);
		buttonOK.TabIndex = 1;
		buttonOK.Text = "OK";
		buttonOK.UseVisualStyleBackColor = true;
		buttonOK.Click += buttonOK_Click;
		buttonCancel.FlatStyle = FlatStyle.Flat;
		buttonCancel.Font = new Font("MS UI Gothic", 30f, FontStyle.Regular, GraphicsUnit.Point, 128);
		buttonCancel.ForeColor = Color.White;
		buttonCancel.Location = new Point(337, 395);
		buttonCancel.Name = "buttonCancel";
		buttonCancel.Size = new Size(264, 64);
		buttonCancel.TabIndex = 2;
		buttonCancel.Text = "CANCEL";
		buttonCancel.UseVisualStyleBackColor = true;
		buttonCancel.Click += buttonCancel_Click;
		base.AutoScaleDimensions = new SizeF(6f, 12f);
		base.AutoScaleMode = AutoScaleMode.Font;
		BackColor = Color.Black;
		base.ClientSize = new Size(613, 491);
		Controls.Add(buttonCancel);
		Controls.Add(buttonOK);
		Controls.Add(listBoxSelect);
		Name = "SelectDialog";
		Text = "Title";
		Load += SelectionDialog_Load;
		ResumeLayout(false);
	}
}
