/*
 * Base view model for a WinForms view: it keeps the view through a weak reference and a dictionary
 * of controls built once at construction, and the members below do their work by name lookups in
 * that dictionary. Binding and CommandBinding check the control's runtime type and hand off to
 * helpers for that type, which push an initial value into the control and attach a callback to its
 * change or click event. OnPropertyChanged works the other way: it routes a value from a property
 * setter to the control whose key matches the caller's member name, and falls back to items inside
 * StatusStrips. Most setters check InvokeRequired and marshal through Invoke so that background
 * code can call them. LoadLang replaces texts from LanguageHelper.CurrentLang by control name.
 * Closed calls Dispose, which drops the view reference.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Winform.Base.Shared.Helpers;
using Winform.Base.Shared.Views.Base;
using Z.ExtensionMethods.VB;
using static Winform.Base.Shared.Helpers.CommonHelper;

namespace Winform.Base.Shared.ViewModels.Base;

/// <summary>
/// 胚模版
/// </summary>
public class ViewModelBase
{
    /// <summary>
    /// The control dictionary is filled only here, so every later lookup depends on what
    /// GetAllControls returned at construction time.
    /// </summary>
    public ViewModelBase(ViewBase view)
    {
        // A weak reference, so the view model does not by itself keep the view alive after the
        // form is gone.
        WeakReferenceView = new(view);
        ViewControls = ControlHelper.GetAllControls(view);
    }
    /// <summary>
    /// Returns null once the view has been garbage-collected or once Dispose has set
    /// WeakReferenceView to null.
    /// </summary>
    public ViewBase View
    {
        get
        {
            if (WeakReferenceView == null || !WeakReferenceView.TryGetTarget(out var view))
            {
                return null;
            }

            return view;
        }
    }

    /// <summary>
    /// Downcast helper: returns this instance as the derived view model type T, or null if it is
    /// not a T.
    /// </summary>
    public T? AS<T>() where T : ViewModelBase => this as T;

    public System.WeakReference<ViewBase>? WeakReferenceView { get; set; }

    /// <summary>
    /// Overridable hook with no base behavior; it returns a completed task so that overrides can be
    /// async.
    /// </summary>
    public virtual Task Loaded(object sender, EventArgs e)
    {
        return Task.CompletedTask;
    }
    /// <summary>
    /// Overrides can set cancelEventArgs.Cancel to stop the close; the base does nothing.
    /// </summary>
    public virtual Task Closing(object sender, CancelEventArgs cancelEventArgs)
    {
        return Task.CompletedTask;
    }
    /// <summary>
    /// The base calls Dispose before completing, so an override that replaces this method must call
    /// base.Closed or Dispose itself to release the view reference.
    /// </summary>
    public virtual Task Closed(object sender, EventArgs e)
    {
        Dispose();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Guard flag for Dispose; Dispose sets it, and nothing in this class clears it.
    /// </summary>
    public bool _isDispose;
    /// <summary>
    /// A second or later call returns at once. Only the view reference is released; ViewControls
    /// and any handlers attached by the binding methods stay in place.
    /// </summary>
    public virtual void Dispose()
    {
        if (_isDispose)
        {
            return;
        }

        _isDispose = true;
        WeakReferenceView = null;
    }

    /// <summary>
    /// Lookup table used by the Get, Set, Binding and CommandBinding methods; keys are the strings
    /// passed in as propertyName.
    /// </summary>
    public Dictionary<string, Control> ViewControls { get; set; }

    /// <summary>
    /// On a miss it shows an error through MessageBoxX.ShowError and returns null. The Set and
    /// Binding methods below use the dictionary indexer instead, which throws KeyNotFoundException
    /// for an unknown name.
    /// </summary>
    public Control GetControl(string propertyName)
    {
        if (ViewControls.TryGetValue(propertyName, out var c))
        {
            return c;
        }
        else
        {
            MessageBoxX.ShowError($"can't not find control {propertyName}");
            return null;
        }
    }

    /// <summary>
    /// Same lookup as GetControl, but the result is converted with As&lt;T&gt;; on a miss it
    /// returns null, silenced with the null-forgiving operator.
    /// </summary>
    public T GetControl<T>(string propertyName) where T : Control
    {
        if (ViewControls.TryGetValue(propertyName, out var c))
        {
            return c.As<T>();
        }
        else
        {
            MessageBoxX.ShowError($"can't not find control {propertyName}");

            return null!;
        }
    }

    /// <summary>
    /// Translates the form title, then each control whose Name appears in the current language
    /// dictionary; names not found keep their text. Menu items and grid columns need their own
    /// passes because they are not Control objects.
    /// </summary>
    public void LoadLang()
    {
        // Read once, so the whole pass uses the same language table.
        var lang = LanguageHelper.CurrentLang;

        // The form title is keyed by the view's Name, in the same dictionary as the controls.
        if (lang.TryGetValue(View.Name, out var viewLangValue))
        {
            View.Text = viewLangValue;
        }

        foreach (var item in ViewControls)
        {
            if (lang.TryGetValue(item.Value.Name, out var languageValue))
            {

                item.Value.Text = languageValue;
            }
            // A type-specific pass after the plain Text update: StatusStrip is skipped on purpose,
            // MenuStrip items are walked recursively, and DataGridView columns get new header
            // text.
            switch (item.Value)
            {
                case StatusStrip statusStrip:
                    break;
                case MenuStrip menuStrip:
                    {
                        // Only top-level ToolStripMenuItem entries are passed on; other item kinds
                        // are skipped.
                        foreach (var i in (menuStrip as ToolStrip).Items)
                        {
                            if (i is ToolStripMenuItem toolStripMenuItem)
                            {
                                SetMenuItemLnag(toolStripMenuItem, lang);
                            }
                        }
                        break;
                    }
                case DataGridView dataGridView:
                    {
                        // Headers are looked up by column.Name, not DataPropertyName; for example,
                        // a column named colAge gets lang["colAge"] as its header.
                        foreach (DataGridViewColumn column in dataGridView.Columns)
                        {
                            if (lang.TryGetValue(column.Name, out var cellLennLangValue))
                            {
                                column.HeaderText = cellLennLangValue;
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 设置语言
    /// </summary>
    /// <param name="toolStripMenuItem"></param>
    /// <param name="lang"></param>
    public void SetMenuItemLnag(ToolStripMenuItem toolStripMenuItem, Dictionary<string, string> lang)
    {
        // Depth-first: this item's text is set first, then the method recurses into every
        // ToolStripMenuItem among its drop-down items, so submenus at any depth are translated.
        if (lang.TryGetValue(toolStripMenuItem.Name, out var langValue))
        {
            toolStripMenuItem.Text = langValue;
        }
        foreach (var item in toolStripMenuItem.DropDownItems)
        {
            if (item is ToolStripMenuItem subMenuItem)
            {
                SetMenuItemLnag(subMenuItem, lang);
            }
        }
    }

    /// <summary>
    /// 查找子项菜单
    /// </summary>
    /// <param name="toolStripMenuItem"></param>
    /// <param name="propertyName"></param>
    /// <returns></returns>
    public ToolStripMenuItem FindMenuItem(ToolStripMenuItem toolStripMenuItem, string propertyName)
    {
        // Depth-first, case-insensitive search by Name: an item is checked before its children,
        // and the first match in drop-down order wins. Items with a null Name never match, and the
        // result is null when nothing matches.
        if (toolStripMenuItem.Name?.Equals(propertyName, StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return toolStripMenuItem;
        }
        foreach (var item in toolStripMenuItem.DropDownItems)
        {
            if (item is not ToolStripMenuItem subMenuItem)
            {
                continue;
            }
            var result = FindMenuItem(subMenuItem, propertyName);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }
    /// <summary>
    /// Searches each top-level menu's tree, attaches the handler to the first item whose name
    /// matches, and returns true. It returns false for a null callback or when nothing matches.
    /// Each call adds one more handler, so binding the same name twice runs the callback twice per
    /// click.
    /// </summary>
    public bool BindingMenuStripClickEvent(MenuStrip menuStrip, string propertyName, Delegate callback, bool disable = true)
    {

        if (callback == null)
        {
            return false;
        }
        foreach (var item in (menuStrip as ToolStrip).Items)
        {
            if (item is ToolStripMenuItem mi)
            {
                var c = FindMenuItem(mi, propertyName);
                if (c != null)
                {
                    // 找到对应的菜单项，绑定点击事件
                    c.Click += (sender, e) =>
                    {

                        // DynamicInvoke wraps any exception from the callback in a
                        // TargetInvocationException. The catch logs the inner exception and
                        // rethrows it, so the caller sees the original exception type. When
                        // disable is true, the item stays disabled while the callback runs.
                        try
                        {
                            if (disable)
                            {
                                (sender as ToolStripMenuItem).Enabled = false;
                            }
                            // 调用业务回调方法
                            callback.DynamicInvoke(sender, e);
                        }
                        catch (TargetInvocationException ex)
                        {
                            Serilog.Log.Error(ex.InnerException?.ToString() ?? "");

                            // 将实际的异常重新抛出
                            throw ex.InnerException ?? ex; // 如果 InnerException 为 null，则抛出原始异常
                        }
                        finally
                        {
                            // Runs even when the callback throws, so the menu item is always
                            // enabled again.
                            if (disable)
                            {
                                (sender as ToolStripMenuItem).Enabled = true;
                            }
                        }
                    };
                    // Stops after the first top-level menu that contains a match; later menus are
                    // not searched.
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Task-returning variant. The handler is an async lambda, so the finally block re-enables the
    /// item only after the awaited callback has finished, and the item stays disabled for the whole
    /// asynchronous operation.
    /// </summary>
    public bool BindingMenuStripClickEvent(MenuStrip menuStrip, string propertyName, Func<object, EventArgs, Task> callback = null, bool disable = true)
    {
        if (callback == null)
        {
            return false;
        }
        foreach (var item in (menuStrip as ToolStrip).Items)
        {
            if (item is ToolStripMenuItem mi)
            {
                var c = FindMenuItem(mi, propertyName);
                if (c != null)
                {
                    // 找到对应的菜单项，绑定点击事件
                    c.Click += async (sender, e) =>
                    {

                        // The item is disabled before the await, so it remains disabled across the
                        // await until the task completes.
                        try
                        {
                            if (disable)
                            {
                                (sender as ToolStripMenuItem).Enabled = false;
                            }
                            // 调用业务回调方法
                            await callback(sender, e);
                        }
                        catch (TargetInvocationException ex)
                        {
                            Serilog.Log.Error(ex.InnerException?.ToString() ?? "");

                            // 将实际的异常重新抛出
                            throw ex.InnerException ?? ex; // 如果 InnerException 为 null，则抛出原始异常
                        }
                        finally
                        {
                            if (disable)
                            {
                                (sender as ToolStripMenuItem).Enabled = true;
                            }
                        }
                    };
                    // As in the Delegate overload, only the first matching top-level menu gets the
                    // handler.
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 绑定控件的命令
    /// 绑定方法  propertyName 控件的名称
    /// </summary>
    /// <param name="propertyName"></param>
    /// <param name="callback"></param>
    /// <param name="disable"></param>
    public void CommandBinding(string propertyName, Delegate callback = null, bool disable = true)
    {
        // When the name matches a control directly, Click is bound only for Button, Label and
        // TextBox, and other control types are ignored. When the name is not a control key, the
        // search moves to items inside the strips.
        if (this.ViewControls.TryGetValue(propertyName, out var control))
        {
            switch (control)
            {
                case Button:
                case Label:
                case TextBox:
                    BindingClickEvent(control, callback, disable);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Every StatusStrip and MenuStrip in the dictionary is searched, so a name found in
            // several menu strips is bound in each; the bool results from the switch are not
            // checked.
            foreach (var item in this.ViewControls)
            {

                var cc = item.Value switch
                {
                    StatusStrip statusStrip => BindingStatusStripClickEvent(statusStrip, propertyName, callback, disable),
                    MenuStrip menuStrip => BindingMenuStripClickEvent(menuStrip, propertyName, callback, disable),
                    _ => true,
                };
            }
        }


    }

    public bool BindingStatusStripClickEvent(StatusStrip statusStrip, string propertyName, Delegate callback, bool disable = true)
    {
        return true;
    }
    public bool BindingStatusStripClickEvent(StatusStrip statusStrip, string propertyName, Func<object, EventArgs, Task> callback = null, bool disable = true)
    {
        return true;
    }
    /// <summary>
    /// 绑定控件的命令
    /// 绑定方法  propertyName 控件的名称
    /// </summary>
    /// <param name="propertyName"></param>
    /// <param name="callback"></param>
    /// <param name="disable"></param>
    public void CommandBinding(string propertyName, Func<object, System.EventArgs, Task>? callback = null, bool disable = true)
    {
        // A Func<object, EventArgs, Task> argument selects this overload over the Delegate one,
        // and the overloads it calls are then the async click and menu helpers.
        if (this.ViewControls.TryGetValue(propertyName, out var control))
        {
            switch (control)
            {
                case Button:
                case Label:
                case TextBox:
                    BindingClickEvent(control, callback, disable);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Same strip search as the Delegate overload, but through the Task-returning binders.
            foreach (var item in this.ViewControls)
            {

                var cc = item.Value switch
                {
                    StatusStrip statusStrip => BindingStatusStripClickEvent(statusStrip, propertyName, callback, disable),
                    MenuStrip menuStrip => BindingMenuStripClickEvent(menuStrip, propertyName, callback, disable),
                    _ => true,
                };
            }
        }


    }
    /// <summary>
    /// 绑定属性方法
    /// </summary>
    /// <param name="propertyValue"></param>
    /// <param name="propertyName"></param>
    public void OnPropertyChanged(object? propertyValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        // Called from a property setter with no name, CallerMemberName supplies the property's
        // name. For example, a setter of property txtName calling OnPropertyChanged(value) sends
        // value to the control keyed txtName. Names with no matching control fall through to the
        // StatusStrip items.
        if (this.ViewControls.TryGetValue(propertyName, out var control))
        {
            // The control type decides which member gets the value: Text for text-like controls
            // and NumericUpDown, Checked, SelectedItem, Value for pickers and progress bars, and
            // rebuilt rows for grids. Any other type is ignored.
            switch (control)
            {
                case TextBox:
                case RichTextBox:
                case Label:
                case NumericUpDown:
                    SetTextProperty(propertyValue, propertyName);
                    break;
                case CheckBox:
                    SetCheckBoxCheckedProperty(propertyValue, propertyName);
                    break;
                case RadioButton:
                    SetRadioButtonCheckedProperty(propertyValue, propertyName);
                    break;
                case ComboBox:
                    SetSelectedItemProperty(propertyValue, propertyName);
                    break;
                case DateTimePicker:
                    SetDateTimePickerValueProperty(propertyValue, propertyName);
                    break;
                case DataGridView dataGridView:
                    SetDataGridViewDataSourceProperty(dataGridView, propertyValue);
                    break;
                case ProgressBar progressBar:
                    SetProgressBarValueProperty(progressBar, propertyValue);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Every StatusStrip is scanned; within a strip, SetToolStripItemTextProperty stops at
            // the first item whose name matches.
            foreach (var item in this.ViewControls)
            {
                if (item.Value is StatusStrip statusStrip)
                {
                    SetToolStripItemTextProperty(statusStrip, propertyValue, propertyName);
                }
            }
        }
    }


    /// <summary>
    /// The value goes through ToInt. ProgressBar.Value throws ArgumentOutOfRangeException when the
    /// result lies outside Minimum to Maximum. Invoke lets a background task report progress safely
    /// on the UI thread.
    /// </summary>
    public void SetProgressBarValueProperty(ProgressBar progressBar, object? propertyValue)
    {
        if (progressBar.InvokeRequired)
        {
            progressBar.Invoke(() =>
            {
                progressBar.Value = propertyValue.ToInt();
            });
        }
        else
        {
            progressBar.Value = propertyValue.ToInt();
        }
    }

    /// <summary>
    /// A value that is not enumerable, including null, is ignored. Instead of setting DataSource,
    /// the rows are cleared and rebuilt: each item adds a row, and each column is filled from the
    /// item property whose name matches column.DataPropertyName, ignoring case. For example, an
    /// item with Name "A" and Age 3, and columns bound to "name" and "age", gives the row A, 3.
    /// Columns with no matching property get null.
    /// </summary>
    public void SetDataGridViewDataSourceProperty(DataGridView dataGridView, object? propertyValue)
    {
        if (propertyValue is not IEnumerable rows)
        {
            return;
        }
        // Filled from the first item's type and reused for every later item, so all items should
        // share that type for the reflected properties to apply.
        PropertyInfo[] props = null;
        if (dataGridView.InvokeRequired)
        {
            dataGridView.Invoke(() =>
            {
                // Turned off so that only the columns defined in the designer are filled.
                dataGridView.AutoGenerateColumns = false;
                dataGridView.Rows.Clear();
                // Tracks the row just added; it starts at -1, so the first item lands in row 0.
                int rowIndex = -1;

                foreach (var item in rows)
                {
                    rowIndex++;
                    dataGridView.Rows.Add();
                    foreach (DataGridViewColumn column in dataGridView.Columns)
                    {
                        props ??= item.GetType().GetProperties();
                        var prop = props.FirstOrDefault(p => p.Name.Equals(column.DataPropertyName, StringComparison.OrdinalIgnoreCase));
                        // Cells are addressed by column.Name, while values are matched by
                        // DataPropertyName.
                        dataGridView.Rows[rowIndex].Cells[column.Name].Value = prop?.GetValue(item);
                    }
                }
            });
        }
        else
        {
            // Same rebuild as above, run directly when already on the UI thread.
            dataGridView.AutoGenerateColumns = false;
            dataGridView.Rows.Clear();
            int rowIndex = -1;
            foreach (var item in rows)
            {
                rowIndex++;
                dataGridView.Rows.Add();
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    props ??= item.GetType().GetProperties();
                    var prop = props.FirstOrDefault(p => p.Name.Equals(column.DataPropertyName, StringComparison.OrdinalIgnoreCase));
                    dataGridView.Rows[rowIndex].Cells[column.Name].Value = prop?.GetValue(item);
                }
            }
        }


    }


    /// <summary>
    /// Finds the first item whose Name equals propertyName, ignoring case. A ToolStripStatusLabel
    /// match gets the value's string form, and a ToolStripProgressBar match gets its ToInt result.
    /// Both are marshaled through the strip's Invoke when needed, and other item kinds are skipped.
    /// </summary>
    static void SetToolStripItemTextProperty(ToolStrip toolStrip, object? propertyValue, string propertyName)
    {
        foreach (var item in toolStrip.Items)
        {
            switch (item)
            {
                case ToolStripStatusLabel toolStripStatusLabel:
                    {
                        // A label that does not match continues the loop; a matching one has its
                        // text set and then reaches the return below.
                        if (!(toolStripStatusLabel.Name?.Equals(propertyName, StringComparison.OrdinalIgnoreCase) ?? false))
                        {
                            continue;
                        }
                        if (toolStrip.InvokeRequired)
                        {
                            toolStrip.Invoke(() =>
                            {
                                toolStripStatusLabel.Text = propertyValue?.ToString();
                            });
                        }
                        else
                        {
                            toolStripStatusLabel.Text = propertyValue?.ToString();
                        }

                    }
                    return;
                case ToolStripProgressBar toolStripProgressBar:
                    {

                        // A progress bar that does not match breaks out of the switch, so the loop
                        // goes on to the next item.
                        if (toolStripProgressBar.Name?.Equals(propertyName, StringComparison.OrdinalIgnoreCase) ?? false)
                        {
                            if (toolStrip.InvokeRequired)
                            {
                                toolStrip.Invoke(() =>
                                {
                                    toolStripProgressBar.Value = propertyValue.ToInt();
                                });
                            }
                            else
                            {
                                toolStripProgressBar.Value = propertyValue.ToInt();
                            }
                            return;
                        }

                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 设置可见属性
    /// </summary>
    /// <param name="propertyValue"></param>
    /// <param name="propertyName"></param>
    public void SetVisibleProperty(bool propertyValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        // Removes every occurrence of "Visible", ignoring case, so a property named AgeVisible
        // targets the control Age. A Label keyed "lbl" plus that name, for example lblAge, is
        // shown or hidden along with it when it exists. An unknown name throws
        // KeyNotFoundException from the indexer.
        propertyName = propertyName.Replace("Visible", "", StringComparison.OrdinalIgnoreCase);
        if (this.ViewControls[propertyName].InvokeRequired)
        {
            ViewControls[propertyName].Invoke(() =>
            {
                ViewControls[propertyName].Visible = propertyValue;
                if (this.ViewControls.TryGetValue("lbl" + propertyName, out var lblCtl) && lblCtl is Label label)
                {
                    label.Visible = propertyValue;
                }
            });
        }
        else
        {
            ViewControls[propertyName].Visible = propertyValue;
            if (this.ViewControls.TryGetValue("lbl" + propertyName, out var lblCtl) && lblCtl is Label label)
            {
                label.Visible = propertyValue;
            }
        }
    }


    /// <summary>
    /// 设置可用属性
    /// </summary>
    /// <param name="propertyValue"></param>
    /// <param name="propertyName"></param>
    public void SetEnabledProperty(bool propertyValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        // Removes "Enabled" the same way; for example, btnSaveEnabled targets btnSave. Unlike
        // SetVisibleProperty, no companion label is changed.
        propertyName = propertyName.Replace("Enabled", "", StringComparison.OrdinalIgnoreCase);
        if (this.ViewControls[propertyName].InvokeRequired)
        {
            ViewControls[propertyName].Invoke(() =>
            {
                ViewControls[propertyName].Enabled = propertyValue;
            });
        }
        else
        {
            ViewControls[propertyName].Enabled = propertyValue;
        }

    }




    /// <summary>
    /// initValue is applied only when it is not null, so null keeps the designer text. It is
    /// applied before the handler is attached, so it does not reach the callback.
    /// </summary>
    public void BindingTextProperty(string propertyName, Delegate? callback = null, object? initValue = null)
    {
        if (initValue != null)
        {
            SetTextProperty(initValue, propertyName);
        }
        if (callback != null)
        {
            ViewControls[propertyName].TextChanged += (sender, _) =>
            {
                string? text = (sender as Control)?.Text ?? string.Empty;
                // DynamicInvoke passes one argument, so the callback must take a single string
                // parameter, such as Action<string>; a different signature throws when the event
                // fires.
                callback.DynamicInvoke(text);
            };
        }

    }
    /// <summary>
    /// Null becomes an empty string, and other values use ToString; for example, 42 becomes "42".
    /// For a NumericUpDown this sets Text rather than Value.
    /// </summary>
    public void SetTextProperty(object? propertyValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        if (this.ViewControls[propertyName].InvokeRequired)
        {
            ViewControls[propertyName].Invoke(() =>
            {
                ViewControls[propertyName].Text = propertyValue?.ToString() ?? string.Empty;
            });
        }
        else
        {
            ViewControls[propertyName].Text = propertyValue?.ToString() ?? string.Empty;
        }
    }


    /// <summary>
    /// Same order as BindingTextProperty: the optional initial value is applied first, then the
    /// callback receives the bool Checked state on each CheckedChanged.
    /// </summary>
    public void BindingCheckBoxCheckedProperty(string propertyName, Delegate? callback = null, object? initValue = null)
    {
        if (initValue != null)
        {
            SetCheckBoxCheckedProperty(initValue, propertyName);
        }
        if (callback != null)
        {
            (ViewControls[propertyName] as CheckBox).CheckedChanged += (sender, _) =>
            {
                bool text = (sender as CheckBox).Checked;
                callback.DynamicInvoke(text);
            };
        }

    }


    /// <summary>
    /// The value is converted with ToBool before it is assigned to Checked, marshaled through
    /// Invoke when called off the UI thread.
    /// </summary>
    public void SetCheckBoxCheckedProperty(object? propertyValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        if (this.ViewControls[propertyName].InvokeRequired)
        {
            ViewControls[propertyName].Invoke(() =>
            {
                (ViewControls[propertyName] as CheckBox).Checked = propertyValue.ToBool();
            });
        }
        else
        {
            (ViewControls[propertyName] as CheckBox).Checked = propertyValue.ToBool();
        }
    }



    /// <summary>
    /// Radio-button counterpart of BindingCheckBoxCheckedProperty; the callback receives the bool
    /// Checked state.
    /// </summary>
    public void BindingRadioButtonCheckedProperty(string propertyName, Delegate? callback = null, object? initValue = null)
    {
        if (initValue != null)
        {
            SetRadioButtonCheckedProperty(initValue, propertyName);
        }
        if (callback != null)
        {
            (ViewControls[propertyName] as RadioButton).CheckedChanged += (sender, _) =>
            {
                bool text = (sender as RadioButton).Checked;
                callback.DynamicInvoke(text);
            };
        }

    }

    /// <summary>
    /// Converts with ToBool and assigns RadioButton.Checked, marshaled through Invoke when needed.
    /// </summary>
    public void SetRadioButtonCheckedProperty(object? propertyValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        if (this.ViewControls[propertyName].InvokeRequired)
        {
            ViewControls[propertyName].Invoke(() =>
            {
                (ViewControls[propertyName] as RadioButton).Checked = propertyValue.ToBool();
            });
        }
        else
        {
            (ViewControls[propertyName] as RadioButton).Checked = propertyValue.ToBool();
        }
    }



    /// <summary>
    /// The callback receives SelectedItem, which may be null, on every SelectedIndexChanged.
    /// Entries from dataSources are added to any items already present, so passing the same list
    /// twice duplicates them.
    /// </summary>
    public void BindingSelectedItemProperty(
        string propertyName,
        Delegate? callback = null,
        object? initValue = null,
        IEnumerable? dataSources = null)
    {
        // Items are filled before initValue is applied, because SelectedItem can only select an
        // object that is already in Items.
        if (dataSources != null)
        {
            if (ViewControls[propertyName] is ComboBox cb)
            {
                foreach (var item in dataSources)
                {
                    cb.Items.Add(item);
                }
            }
        }
        if (initValue != null)
        {
            SetSelectedItemProperty(initValue, propertyName);
        }
        if (callback != null)
        {
            (ViewControls[propertyName] as ComboBox).SelectedIndexChanged += (sender, _) =>
            {
                var selectedItem =  (sender as ComboBox).SelectedItem;
                callback.DynamicInvoke(selectedItem);
            };
        }

    }

    /// <summary>
    /// Assigns the object itself to SelectedItem without conversion, so it has to be an item of the
    /// ComboBox to be selected.
    /// </summary>
    public void SetSelectedItemProperty(object? propertyValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        if (this.ViewControls[propertyName].InvokeRequired)
        {
            ViewControls[propertyName].Invoke(() =>
            {
                (ViewControls[propertyName] as ComboBox).SelectedItem = propertyValue;
            });
        }
        else
        {
            (ViewControls[propertyName] as ComboBox).SelectedItem = propertyValue;
        }
    }



    /// <summary>
    /// The optional initial value is set before the ValueChanged handler is attached; the callback
    /// receives the picker's DateTime Value.
    /// </summary>
    public void BindingDateTimePickerValueProperty(
        string propertyName,
        Delegate? callback = null,
        object? initValue = null,
        IEnumerable? dataSources = null)
    {
        if (initValue != null)
        {
            SetDateTimePickerValueProperty(initValue, propertyName);
        }
        if (callback != null)
        {
            (ViewControls[propertyName] as DateTimePicker).ValueChanged += (sender, _) =>
            {
                var d = (sender as DateTimePicker).Value;
                callback.DynamicInvoke(d);
            };
        }
    }
    /// <summary>
    /// Null becomes DateTime.Now, and other values go through ToDateTime. DateTimePicker.Value
    /// throws when the result lies outside MinDate to MaxDate.
    /// </summary>
    public void SetDateTimePickerValueProperty(object? propertyValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        if (this.ViewControls[propertyName].InvokeRequired)
        {
            ViewControls[propertyName].Invoke(() =>
            {
                (ViewControls[propertyName] as DateTimePicker).Value = propertyValue?.ToDateTime() ?? DateTime.Now;
            });
        }
        else
        {
            (ViewControls[propertyName] as DateTimePicker).Value = propertyValue?.ToDateTime() ?? DateTime.Now;
        }
    }



    /// <summary>
    /// 绑定事件点击事件
    /// </summary>
    /// <param name="propertyName"></param>
    /// <param name="callback"></param>
    public void BindingClickEvent(Control propertyName, Delegate? callback = null, bool disable = true)
    {
        // Here the parameter named propertyName is the control itself. On each click, the sender's
        // parent is focused first, the sender is disabled unless disable is false, and the
        // callback is called through DynamicInvoke with (sender, e). The finally block re-enables
        // the sender even when the callback throws.
        if (callback != null)
        {
            propertyName.Click += (sender, e) =>
            {
                try
                {
                    (sender as Control)?.Parent?.Focus();
                    if (disable)
                    {
                        (sender as Control).Enabled = false;
                    }
                    callback.DynamicInvoke(sender, e);
                }
                catch (TargetInvocationException ex)
                {
                    // Logs the callback's own exception, then rethrows it without the reflection
                    // wrapper.
                    Serilog.Log.Error(ex.InnerException?.ToString() ?? "");
                    throw ex.InnerException ?? ex;
                }
                finally
                {
                    if (disable)
                    {
                        (sender as Control).Enabled = true;
                    }
                }
            };
        }
    }

    /// <summary>
    /// 绑定事件点击事件
    /// </summary>
    /// <param name="propertyName"></param>
    /// <param name="callback"></param>
    public void BindingClickEvent(Control propertyName, Func<object, System.EventArgs, Task>? callback = null, bool disable = true)
    {
        // Unlike the Delegate overload, this one does not move focus to the parent. Because the
        // lambda is async, Enabled is restored only after the awaited task has finished.
        if (callback != null)
        {
            propertyName.Click += async (sender, e) =>
            {
                try
                {
                    if (disable)
                    {
                        (sender as Control).Enabled = false;
                    }
                    await callback.Invoke(sender, e);
                }
                catch (TargetInvocationException ex)
                {
                    Serilog.Log.Error(ex.InnerException?.ToString());
                    throw ex.InnerException ?? ex;
                }
                finally
                {
                    if (disable)
                    {
                        (sender as Control).Enabled = true;
                    }
                }
            };
        }
    }
    /// <summary>
    /// 绑定属性方法 参数
    /// （语言类型）
    /// </summary>
    /// <param name="propertyName"></param>
    /// <param name="callback">如果为空，就不会绑定事件。</param>
    /// <param name="initValue">如果为空，就会获取界面设计的值</param>
    /// <param name="dataSources">如果为空，就会获取界面设计的值</param>
    public void Binding(string propertyName, Delegate? callback = null, object? initValue = null, IEnumerable? dataSources = null)
    {
        // Uses the indexer, so an unknown name throws KeyNotFoundException. Label, Button and any
        // type not listed fall to default and nothing is bound; click handlers go through
        // CommandBinding instead.
        Control value = this.ViewControls[propertyName];
        switch (value)
        {
            case TextBox or RichTextBox or NumericUpDown:
                BindingTextProperty(propertyName, callback, initValue);
                break;
            case CheckBox:
                BindingCheckBoxCheckedProperty(propertyName, callback, initValue);
                break;
            case RadioButton:
                BindingRadioButtonCheckedProperty(propertyName, callback, initValue);
                break;
            case ComboBox:
                BindingSelectedItemProperty(propertyName, callback, initValue, dataSources);
                break;
            case DateTimePicker:
                BindingDateTimePickerValueProperty(propertyName, callback, initValue, dataSources);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Empty overridable hook that receives a window message by reference; the base ignores it.
    /// </summary>
    public virtual void WinMsgHandle(ref Message message)
    {
    }

    /// <summary>
    /// Returns the result of Control.Focus, which is false when the control cannot take focus. Off
    /// the UI thread, Focus is run through Invoke and its boxed bool is unboxed.
    /// </summary>
    public virtual bool SetFocus(string controlName)
    {
        if (GetControl(controlName).InvokeRequired)
        {
            return (bool)GetControl(controlName).Invoke(GetControl(controlName).Focus);
        }
        else
        {
            return GetControl(controlName).Focus();
        }
    }
}
