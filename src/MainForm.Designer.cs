namespace FrogDMG
{
	partial class MainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.tsslPercentRead = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsslEncounters = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsslLastParsedDate = new System.Windows.Forms.ToolStripStatusLabel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tpFights = new System.Windows.Forms.TabPage();
			this.lvParticipants = new System.Windows.Forms.ListView();
			this.lblEncounter = new System.Windows.Forms.Label();
			this.lvSpells = new System.Windows.Forms.ListView();
			this.lbEncounters = new System.Windows.Forms.ListBox();
			this.tpPlayers = new System.Windows.Forms.TabPage();
			this.lvPlayers = new System.Windows.Forms.ListView();
			this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
			this.menuStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tpFights.SuspendLayout();
			this.tpPlayers.SuspendLayout();
			this.SuspendLayout();
			//
			// menuStrip
			//
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.fileToolStripMenuItem });
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.Size = new System.Drawing.Size(720, 24);
			//
			// fileToolStripMenuItem
			//
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.openLogToolStripMenuItem, this.exitToolStripMenuItem });
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Text = "&File";
			//
			// openLogToolStripMenuItem
			//
			this.openLogToolStripMenuItem.Name = "openLogToolStripMenuItem";
			this.openLogToolStripMenuItem.Text = "&Open log...";
			this.openLogToolStripMenuItem.Click += new System.EventHandler(this.openLogToolStripMenuItem_Click);
			//
			// exitToolStripMenuItem
			//
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Text = "E&xit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			//
			// statusStrip
			//
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsslPercentRead, this.tsslEncounters, this.tsslLastParsedDate });
			this.statusStrip.Location = new System.Drawing.Point(0, 458);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(720, 22);
			this.tsslPercentRead.Name = "tsslPercentRead";
			this.tsslEncounters.Name = "tsslEncounters";
			this.tsslLastParsedDate.Name = "tsslLastParsedDate";
			//
			// tabControl
			//
			this.tabControl.Controls.Add(this.tpFights);
			this.tabControl.Controls.Add(this.tpPlayers);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Name = "tabControl";
			//
			// tpFights
			//
			this.tpFights.Controls.Add(this.lvParticipants);
			this.tpFights.Controls.Add(this.lblEncounter);
			this.tpFights.Controls.Add(this.lvSpells);
			this.tpFights.Controls.Add(this.lbEncounters);
			this.tpFights.Name = "tpFights";
			this.tpFights.Text = "Fights";
			//
			// lbEncounters
			//
			this.lbEncounters.Dock = System.Windows.Forms.DockStyle.Left;
			this.lbEncounters.Name = "lbEncounters";
			this.lbEncounters.Width = 220;
			this.lbEncounters.SelectedIndexChanged += new System.EventHandler(this.lbEncounters_SelectedIndexChanged);
			//
			// lblEncounter
			//
			this.lblEncounter.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblEncounter.Name = "lblEncounter";
			this.lblEncounter.Height = 36;
			//
			// lvParticipants
			//
			this.lvParticipants.Columns.Add("Name", 160);
			this.lvParticipants.Columns.Add("Damage", 80, System.Windows.Forms.HorizontalAlignment.Right);
			this.lvParticipants.Columns.Add("DPS", 60, System.Windows.Forms.HorizontalAlignment.Right);
			this.lvParticipants.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvParticipants.FullRowSelect = true;
			this.lvParticipants.Name = "lvParticipants";
			this.lvParticipants.View = System.Windows.Forms.View.Details;
			//
			// lvSpells
			//
			this.lvSpells.Columns.Add("Caster", 110);
			this.lvSpells.Columns.Add("Spell", 120);
			this.lvSpells.Columns.Add("Casted", 55, System.Windows.Forms.HorizontalAlignment.Right);
			this.lvSpells.Columns.Add("Interrupted", 75, System.Windows.Forms.HorizontalAlignment.Right);
			this.lvSpells.Columns.Add("Fizzled", 55, System.Windows.Forms.HorizontalAlignment.Right);
			this.lvSpells.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lvSpells.FullRowSelect = true;
			this.lvSpells.Height = 140;
			this.lvSpells.Name = "lvSpells";
			this.lvSpells.View = System.Windows.Forms.View.Details;
			//
			// tpPlayers
			//
			this.tpPlayers.Controls.Add(this.lvPlayers);
			this.tpPlayers.Name = "tpPlayers";
			this.tpPlayers.Text = "Players";
			//
			// lvPlayers
			//
			this.lvPlayers.Columns.Add("Name", 120);
			this.lvPlayers.Columns.Add("Level", 50, System.Windows.Forms.HorizontalAlignment.Right);
			this.lvPlayers.Columns.Add("Class", 110);
			this.lvPlayers.Columns.Add("Guild", 140);
			this.lvPlayers.Columns.Add("Zone", 110);
			this.lvPlayers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvPlayers.FullRowSelect = true;
			this.lvPlayers.Name = "lvPlayers";
			this.lvPlayers.View = System.Windows.Forms.View.Details;
			//
			// tmrRefresh
			//
			this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
			//
			// MainForm
			//
			this.ClientSize = new System.Drawing.Size(720, 480);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.menuStrip);
			this.MainMenuStrip = this.menuStrip;
			this.Name = "MainForm";
			this.Text = "FrogDMG";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tpFights.ResumeLayout(false);
			this.tpPlayers.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel tsslPercentRead;
		private System.Windows.Forms.ToolStripStatusLabel tsslEncounters;
		private System.Windows.Forms.ToolStripStatusLabel tsslLastParsedDate;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tpFights;
		private System.Windows.Forms.ListBox lbEncounters;
		private System.Windows.Forms.Label lblEncounter;
		private System.Windows.Forms.ListView lvParticipants;
		private System.Windows.Forms.ListView lvSpells;
		private System.Windows.Forms.TabPage tpPlayers;
		private System.Windows.Forms.ListView lvPlayers;
		private System.Windows.Forms.Timer tmrRefresh;
	}
}
