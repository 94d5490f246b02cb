using Infrastructure.Shared.Win32;
using System.Globalization;
using System.Text;
using WindowsInstaller;

namespace Setup
{
    /// <summary>
    /// The edits of the package: install folder, properties, shortcut name and the UI texts of the
    /// chosen language. Like the other helpers they work on the shared open database and are saved
    /// by CommitMsiDatabase.
    /// </summary>
    public static partial class MisDatabaseHelper
    {
        private static bool OpenMisDatabase(string msiFile)
        {
            if (MisDatabase == null)
            {
                InitMisDatabase(msiFile);
            }
            if (MisDatabase == null)
            {
                ShowErrorAndKill("InitDatabase failed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The DIRCA_TARGETDIR custom action sets TARGETDIR from a target such as
        /// "[ProgramFilesFolder][Manufacturer]\[ProductName]"; its leading folder is replaced by the
        /// chosen path, the rest stays.
        /// </summary>
        public static void UpdatePath(string msiFile, string path)
        {
            try
            {
                if (!OpenMisDatabase(msiFile))
                {
                    return;
                }
                var view = MisDatabase!.OpenView("SELECT `Action`, `Target` FROM `CustomAction` WHERE `Action` = 'DIRCA_TARGETDIR'");
                view.Execute();
                var record = view.Fetch();
                if (record != null)
                {
                    var target = record[2];
                    var rest = target.StartsWith("[") ? target.Substring(target.IndexOf(']') + 1) : target;
                    record[2] = path.TrimEnd('\\') + "\\" + rest;
                    view.Modify(MsiViewModify.msiViewModifyUpdate, record);
                }
                view.Close();
            }
            catch (Exception ex)
            {
                ShowErrorAndKill(ex.Message);
            }
        }

        /// <summary>
        /// Sets a row of the Property table, adding it when the package has none.
        /// </summary>
        public static void UpdateProperty(string msiFile, string propertyName, string value)
        {
            try
            {
                if (!OpenMisDatabase(msiFile))
                {
                    return;
                }
                var view = MisDatabase!.OpenView("SELECT `Property`, `Value` FROM `Property`");
                view.Execute();
                var record = _installer!.CreateRecord(2);
                record[1] = propertyName;
                record[2] = value;
                view.Modify(MsiViewModify.msiViewModifyAssign, record);
                view.Close();
            }
            catch (Exception ex)
            {
                ShowErrorAndKill(ex.Message);
            }
        }

        /// <summary>
        /// Every shortcut of the package gets the name (the long part of "short|long"), so the
        /// desktop link becomes "{name}.lnk".
        /// </summary>
        public static void UpdateShortcutName(string msiFile, string name)
        {
            try
            {
                if (!OpenMisDatabase(msiFile))
                {
                    return;
                }
                var view = MisDatabase!.OpenView("SELECT `Shortcut`, `Name` FROM `Shortcut`");
                view.Execute();
                while (true)
                {
                    var record = view.Fetch();
                    if (record == null) break;
                    var shortName = record[2].Split('|')[0];
                    record[2] = record[2].IndexOf('|') >= 0 ? $"{shortName}|{name}" : name;
                    view.Modify(MsiViewModify.msiViewModifyUpdate, record);
                }
                view.Close();
            }
            catch (Exception ex)
            {
                ShowErrorAndKill(ex.Message);
            }
        }

        public static void UpdateControl(string msiFile) => UpdateUITable(msiFile, "Control", "Text", "Dialog_", "Control");

        public static void UpdateDialog(string msiFile) => UpdateUITable(msiFile, "Dialog", "Title", "Dialog");

        public static void UpdateRadioButton(string msiFile) => UpdateUITable(msiFile, "RadioButton", "Text", "Property", "Order");

        public static void UpdateUIText(string msiFile) => UpdateUITable(msiFile, "UIText", "Text", "Key");

        /// <summary>
        /// The texts of one UI table come from the MsiLanguages dump of that table (an installer text
        /// archive, .idt: column names, column types, "[codepage]\ttable\tkeys", then one row per
        /// line): Chinese for a zh UI culture, English otherwise. Rows are matched by their keys and
        /// only the text column changes; without a dump the table stays as it is.
        /// </summary>
        private static void UpdateUITable(string msiFile, string table, string textColumn, params string[] keyColumns)
        {
            try
            {
                var lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? "Chinese" : "English";
                if (MsiLanguages.ResourceManager.GetObject($"{lang}_{table}", MsiLanguages.Culture) is not byte[] idt)
                {
                    return;
                }
                if (!OpenMisDatabase(msiFile))
                {
                    return;
                }
                var head = Encoding.ASCII.GetString(idt).Split('\n');
                var codepage = head.Length > 2 && int.TryParse(head[2].Split('\t')[0], out var cp) ? cp : 0;
                var lines = (codepage > 0 ? Encoding.GetEncoding(codepage) : Encoding.Default).GetString(idt).Replace("\r", "").Split('\n');
                var columns = lines[0].Split('\t');
                var types = lines[1].Split('\t');
                var where = string.Join(" AND ", keyColumns.Select(k => $"`{k}` = ?"));
                var view = MisDatabase!.OpenView($"UPDATE `{table}` SET `{textColumn}` = ? WHERE {where}");
                var fieldNames = new[] { textColumn }.Concat(keyColumns).ToArray();
                foreach (var line in lines.Skip(3).Where(l => l.Length > 0))
                {
                    var fields = line.Split('\t');
                    var parameters = _installer!.CreateRecord(fieldNames.Length);
                    for (var i = 0; i < fieldNames.Length; i++)
                    {
                        var column = Array.IndexOf(columns, fieldNames[i]);
                        if (types[column].StartsWith("i", StringComparison.OrdinalIgnoreCase))
                        {
                            parameters.set_IntegerData(i + 1, int.Parse(fields[column]));
                        }
                        else
                        {
                            parameters[i + 1] = fields[column];
                        }
                    }
                    view.Execute(parameters);
                }
                view.Close();
            }
            catch (Exception ex)
            {
                ShowErrorAndKill(ex.Message);
            }
        }

        /// <summary>
        /// Build step: the package then installs plain shortcuts instead of advertised ones.
        /// </summary>
        public static void DISABLEADVTSHORTCUTS(string msiFile)
        {
            UpdateProperty(msiFile, "DISABLEADVTSHORTCUTS", "1");
            CommitMsiDatabase();
        }

        /// <summary>
        /// Build step: the package itself carries the "amus" reinstall mode that RunMsi passes to
        /// msiexec, so opening the .msi directly also rewrites files, registry and shortcuts.
        /// </summary>
        public static void REINSTALLMODE(string msiFile)
        {
            UpdateProperty(msiFile, "REINSTALLMODE", "amus");
            CommitMsiDatabase();
        }
    }
}
