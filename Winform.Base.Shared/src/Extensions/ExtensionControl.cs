/*
 * Adds extension methods for WinForms controls: a cast that returns null on a mismatch, scrolling
 * a text box to its end, and a right-click menu for a RichTextBox. Each time the menu opens, its
 * items are enabled or disabled according to the selection, the undo history, the clipboard text
 * and whether the box has any text. The click handlers and the Opened handler all close over the
 * same box and items, so they act only on the box passed to InitContextMenu.
 */
using Infrastructure.Shared.Helpers;
using Z.ExtensionMethods.VB;

namespace Winform.Base.Shared.Extensions
{

    public static class ExtensionControl
    {
        /// <summary>
        /// Control类型转换.
        /// </summary>
        /// <returns>Control</returns>
        public static T As<T>(this Control control)
            where T : Control
        {
            // Uses as, so a control that is not a T, or a null control, gives null instead of
            // throwing.
            return control as T;
        }

        /// <summary>
        /// Control滚动到结尾.
        /// </summary>
        public static void ScrollToEnd(this Control control)
        {
            // Controls that do not derive from TextBoxBase are left unchanged. For text boxes the
            // caret is moved to the end of the text first, because ScrollToCaret scrolls to
            // wherever the caret is.
            var textBox = control as TextBoxBase;
            if (textBox != null)
            {
                textBox.SelectionStart = control.Text.Length;
                textBox.ScrollToCaret();
            }
        }

        #region richTextBox 右键功能菜单

        /// <summary>
        /// 为RichTextBox初始化一个右键菜单
        /// </summary>
        /// <param name="textBox"></param>
        public static void InitContextMenu(this RichTextBox textBox)
        {
            // Each call builds a new menu and item set and replaces the box's ContextMenuStrip at
            // the end, so calling it twice leaves only the second menu attached.
            ContextMenuStrip cm_more = new ContextMenuStrip();
            ToolStripMenuItem cMcopy = new ToolStripMenuItem("Copy");
            ToolStripMenuItem cMcut = new ToolStripMenuItem("Cut");
            ToolStripMenuItem cMdel = new ToolStripMenuItem("Delete");
            ToolStripMenuItem cMcancle = new ToolStripMenuItem("Undo");
            ToolStripMenuItem cMpaste = new ToolStripMenuItem("Paste");
            ToolStripMenuItem cMselectall = new ToolStripMenuItem("Select All");
            ToolStripMenuItem cMalign = new ToolStripMenuItem("Right Align");
            cm_more.Items.Add(cMcopy);
            cm_more.Items.Add(cMcut);
            cm_more.Items.Add(cMdel);
            cm_more.Items.Add(cMcancle);
            cm_more.Items.Add(cMpaste);
            cm_more.Items.Add(cMselectall);
            cm_more.Items.Add(cMalign);
            //为右键菜单添加触发统一的事件
            cMcopy.Click += (sender, e) =>
            {
                if (cMcopy.Enabled)
                {
                    textBox.Copy();
                }
            };
            cMcut.Click += (sender, e) =>
            {
                if (cMcut.Enabled)
                {
                    textBox.Cut();
                }
            };
            cMdel.Click += (sender, e) =>
            {
                if (cMdel.Enabled)
                {
                    // Replacing the selection with an empty string removes it without touching the
                    // clipboard, unlike Cut.
                    textBox.SelectedText = "";
                }
            };
            cMcancle.Click += (sender, e) =>
            {
                if (cMcancle.Enabled)
                {
                    textBox.Undo();
                    // Clearing the undo buffer right after undoing allows one Undo only; on the
                    // next open CanUndo is false and the item is disabled.
                    textBox.ClearUndo();
                }
            };
            cMpaste.Click += (sender, e) =>
            {
                if (cMpaste.Enabled)
                {
                    textBox.Paste();
                }
            };
            cMselectall.Click += (sender, e) =>
            {
                textBox.SelectAll();
            };
            cMalign.Click += (sender, e) =>
            {
                // The item's Checked state is the only record of the alignment, and it is toggled
                // before use: the first click aligns the selection right, the second left. It is
                // never read back from the text, so moving the selection does not update the tick.
                cMalign.Checked = !cMalign.Checked;
                if (cMalign.Checked)
                {
                    textBox.SelectionAlignment = HorizontalAlignment.Right;
                }
                else
                {
                    textBox.SelectionAlignment = HorizontalAlignment.Left;
                }
            };

            // Enabled states are recomputed on every open: Copy, Cut and Delete need a non-empty
            // selection, Undo needs CanUndo, Paste needs text on the clipboard (non-text content
            // leaves it disabled), and Select All needs any text in the box.
            cm_more.Opened += (sender, e) =>
            {
                if (textBox.SelectedText.Length > 0)
                {
                    cMcopy.Enabled = true;
                    cMcut.Enabled = true;
                    cMdel.Enabled = true;
                }
                else
                {
                    cMcopy.Enabled = false;
                    cMcut.Enabled = false;
                    cMdel.Enabled = false;
                }


                if (textBox.CanUndo)
                {
                    cMcancle.Enabled = true;
                }
                else
                {
                    cMcancle.Enabled = false;
                }

                if (ClipboardHelper.GetClipBoardText().IsNotNullOrEmpty())
                {
                    cMpaste.Enabled = true;
                }
                else
                {
                    cMpaste.Enabled = false;
                }

                if (textBox.Text != "")
                {
                    cMselectall.Enabled = true;
                }
                else
                {
                    cMselectall.Enabled = false;
                }
            };

            textBox.ContextMenuStrip = cm_more;
        }

        #endregion
    }

}
