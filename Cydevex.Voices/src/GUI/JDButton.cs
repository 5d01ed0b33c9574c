/*
 * Windows Forms button holding a component container, created by InitializeComponent and released
 * when the button is disposed explicitly.
 */
using System.Windows.Forms;
using Serilog;

namespace Cydevex.Voices.GUI
{
  class JDButton : Button
  {
    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }

  }
}
