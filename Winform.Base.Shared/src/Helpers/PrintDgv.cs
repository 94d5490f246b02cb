/*
 * Prints a DataGridView through a preview dialog and a PrintDocument, keeping all layout and
 * paging state in static fields shared by Print and the two print-event handlers. Print records
 * the grid and the options, attaches BeginPrint and PrintPage, shows the preview, prints only when
 * the preview returns OK, and then detaches the handlers. BeginPrint resets counters and the
 * shared drawing objects. PrintPage lays out the columns on page 1, then draws a title, the date
 * and a header row on each page, followed by as many rows as fit; it moves to a new page by
 * returning with HasMorePages set. DrawFooter writes a page-of-pages number below the margin.
 */
using System.Collections;
using System.Drawing.Printing;
using System.Globalization;


namespace Winform.Base.Shared.Helpers
{
    /// <summary>
    /// DataGridView 打印辅助类
    /// </summary>
    public static class PrintDgv
    {
        /// <summary>
        /// Three parallel lists filled on page 1, with one entry per printed column in grid order:
        /// left x, width and column type. PrintPage reads them through a running index of printed
        /// columns.
        /// </summary>
        private static ArrayList _columnLefts = new ArrayList();
        private static ArrayList _columnWidths = new ArrayList();
        private static ArrayList _columnTypes = new ArrayList();
        private static PrintDocument _printDoc = new PrintDocument();
        private static string _printTitle = "";
        /// <summary>
        /// Columns are matched by HeaderText, so two columns with the same header text are both
        /// included or both excluded.
        /// </summary>
        private static List<string> _selectedColumns = new List<string>();
        private static List<string> _availableColumns = new List<string>(); // Available Columns 列表
        /// <summary>
        /// When false, only selected rows are printed and the footer total uses SelectedRows.Count.
        /// </summary>
        private static bool _printAllRows = true;
        /// <summary>
        /// When true, widths are scaled so the printed columns span the margin width.
        /// </summary>
        private static bool _fitToPageWidth = true;
        /// <summary>
        /// Set on page 1 from the header text measured in the printed column width, plus 11 pixels.
        /// Each column overwrites it, so the last printed column decides the height.
        /// </summary>
        private static int _headerHeight = 0;

        /// <summary>
        /// 打印 DataGridView
        /// </summary>
        /// <param name="dgv1">要打印的 DataGridView</param>
        /// <param name="printTitle">打印标题</param>
        public static void Print(this System.Windows.Forms.DataGridView dgv1, string printTitle)
        {
            try
            {
                // The grid is held in shared state because the event handlers receive only the
                // PrintDocument as sender.
                _dgv = dgv1;

                // 填充 Available Columns 列表
                _availableColumns.Clear();
                foreach (DataGridViewColumn column in _dgv.Columns)
                {
                    if (column.Visible)
                    {
                        _availableColumns.Add(column.HeaderText);
                    }
                }

                _printTitle = printTitle;
                _printAllRows = true;
                _fitToPageWidth = true;
                // Every column's header text is added, hidden columns included; the handlers also
                // check Visible, so hidden columns are still left out.
                _selectedColumns.Clear();

                foreach (DataGridViewColumn column in dgv1.Columns)
                {
                    _selectedColumns.Add(column.HeaderText);
                }

                // Reset here and again in BeginPrint; page 1 counts its printed rows into it for
                // the footer.
                _rowsPerPage = 0;

                var previewDialog = new Winform.Base.Shared.Controls.PrintPreviewDialog.PrintPreviewDialog()
                {
                    Document = _printDoc
                };

                // Handlers are attached on each call and removed on both of the paths below, so a
                // call that completes leaves none attached.
                _printDoc.BeginPrint += PrintDoc_BeginPrint;
                _printDoc.PrintPage += PrintDoc_PrintPage;

                var previewResult = previewDialog.ShowDialog();

                // Only an OK result from the preview sends the document to the printer; any other
                // result cleans up and returns.
                if (previewResult != DialogResult.OK)
                {
                    _printDoc.BeginPrint -= PrintDoc_BeginPrint;
                    _printDoc.PrintPage -= PrintDoc_PrintPage;
                    _printDoc.Dispose();
                    previewDialog.Dispose();
                    previewDialog.Close();
                    return;
                }

                // Print raises BeginPrint and then PrintPage once per page, until a handler leaves
                // HasMorePages false.
                _printDoc.Print();
                _printDoc.BeginPrint -= PrintDoc_BeginPrint;
                _printDoc.PrintPage -= PrintDoc_PrintPage;

                _printDoc.Dispose();
                previewDialog.Dispose();
                previewDialog.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private static StringFormat _strFormat;
        private static StringFormat _strFormatComboBox;
        private static Button _cellButton;
        private static CheckBox _cellCheckBox;
        private static ComboBox _cellComboBox;

        /// <summary>
        /// 总宽度
        /// </summary>
        private static int _totalWidth;
        /// <summary>
        /// Index of the next grid row to consider. It persists across PrintPage calls, so each page
        /// resumes where the previous one stopped.
        /// </summary>
        private static int _rowPos;
        /// <summary>
        /// Set when a page starts, so the title and the header row are drawn before the first row
        /// on that page.
        /// </summary>
        private static bool _newPage;
        private static int _pageNo;
        private static int _cellHeight;
        /// <summary>
        /// Count of the rows drawn on page 1 only; DrawFooter divides the row total by it.
        /// </summary>
        private static int _rowsPerPage;
        private static DataGridView _dgv;
        private static void PrintDoc_BeginPrint(object sender, PrintEventArgs e)
        {
            try
            {
                // Every print run of the document starts here. Resetting the counters and clearing
                // the layout lists lets a later run begin at row 0 with fresh column data instead
                // of appending to the earlier run's.
                _strFormat = new StringFormat();
                // Cell text is left-aligned, vertically centred and cut with an ellipsis when it
                // overflows the cell.
                _strFormat.Alignment = StringAlignment.Near;
                _strFormat.LineAlignment = StringAlignment.Center;
                _strFormat.Trimming = StringTrimming.EllipsisCharacter;

                _strFormatComboBox = new StringFormat();
                _strFormatComboBox.LineAlignment = StringAlignment.Center;
                // NoClip lets combo-box text draw outside its layout rectangle.
                _strFormatComboBox.FormatFlags = StringFormatFlags.NoClip;
                _strFormatComboBox.Trimming = StringTrimming.EllipsisCharacter;

                _columnLefts.Clear();
                _columnWidths.Clear();
                _columnTypes.Clear();

                _cellHeight = 0;
                _rowsPerPage = 0;

                // 初始化单元格控件
                _cellButton = new Button();
                // These off-screen controls are reused for every cell of their kind; they are only
                // resized or given new text before being drawn to a bitmap.
                _cellCheckBox = new CheckBox();
                _cellComboBox = new ComboBox();

                // Sum of the widths of the visible, selected columns; it is the denominator of the
                // fit-to-page scaling.
                _totalWidth = 0;
                foreach (DataGridViewColumn col in _dgv.Columns)
                {
                    if (col.Visible && _selectedColumns.Contains(col.HeaderText))
                    {
                        _totalWidth += col.Width;
                    }
                }

                _pageNo = 1;
                _newPage = true;
                _rowPos = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void PrintDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // top moves down with each drawn row; left advances across the columns only during the
            // page-1 layout.
            int top = e.MarginBounds.Top;
            int left = e.MarginBounds.Left;

            try
            {
                // 第一页时计算列的位置和大小
                if (_pageNo == 1)
                {
                    foreach (DataGridViewColumn col in _dgv.Columns)
                    {
                        if (col.Visible && _selectedColumns.Contains(col.HeaderText))
                        {
                            int width;
                            if (_fitToPageWidth)
                            {
                                // The expression reduces to col.Width * MarginBounds.Width /
                                // _totalWidth, rounded down. Example: columns 100 and 300 wide, a
                                // total of 400 and a margin width of 800 give 200 and 600.
                                width = (int)Math.Floor((double)col.Width / (double)_totalWidth * _totalWidth * ((double)e.MarginBounds.Width / _totalWidth));
                            }
                            else
                            {
                                width = col.Width;
                            }

                            SizeF size = e.Graphics.MeasureString(col.HeaderText, col.InheritedStyle.Font, width);
                            _headerHeight = (int)size.Height + 11;

                            _columnLefts.Add(left);
                            _columnWidths.Add(width);
                            _columnTypes.Add(col.GetType());
                            left += width;
                        }
                    }
                }

                // 绘制行数据
                while (_rowPos <= _dgv.Rows.Count - 1)
                {
                    var row = _dgv.Rows[_rowPos];

                    // The grid's new-row placeholder is never printed, and when only selected rows
                    // are printed, unselected rows are skipped. A skipped row advances _rowPos
                    // without drawing anything.
                    if (row.IsNewRow ||
                        (!_printAllRows && !row.Selected))
                    {
                        _rowPos += 1;
                        continue;
                    }

                    _cellHeight = row.Height;

                    // 分页检测
                    if (top + _cellHeight >= e.MarginBounds.Height + e.MarginBounds.Top)
                    {
                        DrawFooter(e, _rowsPerPage);
                        _newPage = true;
                        _pageNo += 1;
                        e.HasMorePages = true;
                        return;
                    }

                    // 新页头部
                    if (_newPage)
                    {
                        // The title is drawn above the top margin, at its measured height plus 13
                        // pixels above MarginBounds.Top.
                        e.Graphics.DrawString(_printTitle, new Font(_dgv.Font, FontStyle.Bold), Brushes.Black, e.MarginBounds.Left,
                            e.MarginBounds.Top - e.Graphics.MeasureString(_printTitle, new Font(_dgv.Font, FontStyle.Bold),
                            e.MarginBounds.Width).Height - 13);

                        // The date uses the current culture and is right-aligned by subtracting
                        // its measured width from the margin width. Its vertical offset is
                        // measured from the title text, so it shares the title's top.
                        string strDate = DateTime.Now.ToString(CultureInfo.CurrentCulture);
                        e.Graphics.DrawString(strDate, new Font(_dgv.Font, FontStyle.Bold), Brushes.Black,
                            e.MarginBounds.Left + (e.MarginBounds.Width - e.Graphics.MeasureString(strDate,
                            new Font(_dgv.Font, FontStyle.Bold), e.MarginBounds.Width).Width),
                            e.MarginBounds.Top - e.Graphics.MeasureString(_printTitle, new Font(new Font(_dgv.Font,
                            FontStyle.Bold), FontStyle.Bold), e.MarginBounds.Width).Height - 13);

                        // The header row starts at the top margin, and rows are drawn below it
                        // once top moves down by _headerHeight.
                        top = e.MarginBounds.Top;
                        int colIndex = 0;
                        foreach (DataGridViewColumn col in _dgv.Columns)
                        {
                            if (col.Visible && _selectedColumns.Contains(col.HeaderText))
                            {
                                e.Graphics.FillRectangle(new SolidBrush(Color.LightGray),
                                    new Rectangle((int)_columnLefts[colIndex], top, (int)_columnWidths[colIndex], _headerHeight));
                                e.Graphics.DrawRectangle(Pens.Black, new Rectangle((int)_columnLefts[colIndex], top,
                                    (int)_columnWidths[colIndex], _headerHeight));
                                e.Graphics.DrawString(col.HeaderText, col.InheritedStyle.Font, new SolidBrush(
                                    col.InheritedStyle.ForeColor), new RectangleF((int)_columnLefts[colIndex], top,
                                    (int)_columnWidths[colIndex], _headerHeight), _strFormat);
                                colIndex += 1;
                            }
                        }
                        _newPage = false;
                        top += _headerHeight;
                    }

                    // 绘制单元格
                    int cellColIndex = 0;
                    // row.Cells and _dgv.Columns are both walked in column index order, so
                    // cellColIndex lines up with the page-1 layout lists.
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        if (cell.OwningColumn.Visible && _selectedColumns.Contains(cell.OwningColumn.HeaderText))
                        {
                            // Column types are compared by exact type Name. A subclass of these
                            // column types matches none of the branches, and its cells get only
                            // the border drawn below.
                            if (((Type)_columnTypes[cellColIndex]).Name == "DataGridViewTextBoxColumn" ||
                                ((Type)_columnTypes[cellColIndex]).Name == "DataGridViewLinkColumn")
                            {
                                e.Graphics.DrawString(cell.Value?.ToString(), cell.InheritedStyle.Font, new SolidBrush(
                                    cell.InheritedStyle.ForeColor), new RectangleF((int)_columnLefts[cellColIndex], top,
                                    (int)_columnWidths[cellColIndex], _cellHeight), _strFormat);
                            }
                            else if (((Type)_columnTypes[cellColIndex]).Name == "DataGridViewButtonColumn")
                            {
                                // A button cell is rendered by sizing the shared Button to the
                                // cell and copying its appearance into a bitmap drawn at the
                                // cell's top-left corner.
                                _cellButton.Text = cell.Value?.ToString();
                                _cellButton.Size = new Size((int)_columnWidths[cellColIndex], _cellHeight);
                                Bitmap bmp = new Bitmap(_cellButton.Width, _cellButton.Height);
                                _cellButton.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                                e.Graphics.DrawImage(bmp, new Point((int)_columnLefts[cellColIndex], top));
                            }
                            else if (((Type)_columnTypes[cellColIndex]).Name == "DataGridViewCheckBoxColumn")
                            {
                                // The check box stays 14×14 and is drawn centred on a white bitmap
                                // the size of the cell. Example: a 100×22 cell places it at (43,
                                // 4).
                                _cellCheckBox.Size = new Size(14, 14);
                                // A null value, or a value of any type other than bool, prints as
                                // unchecked.
                                _cellCheckBox.Checked = cell.Value is bool checkedValue && checkedValue;
                                Bitmap bmp = new Bitmap((int)_columnWidths[cellColIndex], _cellHeight);
                                Graphics.FromImage(bmp).FillRectangle(Brushes.White, new Rectangle(0, 0, bmp.Width, bmp.Height));
                                _cellCheckBox.DrawToBitmap(bmp,
                                    new Rectangle((bmp.Width - _cellCheckBox.Width) / 2, (bmp.Height - _cellCheckBox.Height) / 2,
                                    _cellCheckBox.Width, _cellCheckBox.Height));
                                e.Graphics.DrawImage(bmp, new Point((int)_columnLefts[cellColIndex], top));
                            }
                            else if (((Type)_columnTypes[cellColIndex]).Name == "DataGridViewComboBoxColumn")
                            {
                                // The empty combo box control is drawn as the background. The
                                // value is then written over it starting 1 pixel in, in a
                                // rectangle 16 pixels narrower than the cell, which keeps the text
                                // off the rightmost 16 pixels.
                                _cellComboBox.Size = new Size((int)_columnWidths[cellColIndex], _cellHeight);
                                Bitmap bmp = new Bitmap(_cellComboBox.Width, _cellComboBox.Height);
                                _cellComboBox.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                                e.Graphics.DrawImage(bmp, new Point((int)_columnLefts[cellColIndex], top));
                                e.Graphics.DrawString(cell.Value?.ToString(), cell.InheritedStyle.Font, new SolidBrush(
                                    cell.InheritedStyle.ForeColor), new RectangleF((int)_columnLefts[cellColIndex] + 1, top,
                                    (int)_columnWidths[cellColIndex] - 16, _cellHeight), _strFormatComboBox);
                            }
                            else if (((Type)_columnTypes[cellColIndex]).Name == "DataGridViewImageColumn")
                            {
                                // FormattedValue is cast to Image and drawn centred at its own
                                // size without scaling. Example: a 64×64 image in a 100×40 cell is
                                // offset by (18, -12), so it extends past the cell's top and
                                // bottom.
                                Rectangle cellBounds = new Rectangle((int)_columnLefts[cellColIndex], top,
                                    (int)_columnWidths[cellColIndex], _cellHeight);
                                Size imageSize = ((Image)cell.FormattedValue).Size;
                                e.Graphics.DrawImage((Image)cell.FormattedValue,
                                    new Rectangle((int)_columnLefts[cellColIndex] + ((cellBounds.Width - imageSize.Width) / 2),
                                    top + ((cellBounds.Height - imageSize.Height) / 2),
                                    ((Image)cell.FormattedValue).Width, ((Image)cell.FormattedValue).Height));
                            }

                            // Every printed cell gets a black border, including cells whose column
                            // type matched no branch.
                            e.Graphics.DrawRectangle(Pens.Black, new Rectangle((int)_columnLefts[cellColIndex], top,
                                (int)_columnWidths[cellColIndex], _cellHeight));
                            cellColIndex += 1;
                        }
                    }

                    top += _cellHeight;
                    _rowPos += 1;

                    // Only rows on page 1 are counted, so the footer's page total treats every
                    // page as holding as many rows as page 1.
                    if (_pageNo == 1)
                    {
                        _rowsPerPage += 1;
                    }
                }

                // 所有行绘制完成
                if (_rowsPerPage == 0)
                {
                    return;
                }

                DrawFooter(e, _rowsPerPage);
                e.HasMorePages = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void DrawFooter(PrintPageEventArgs e, int RowsPerPage)
        {
            // The page total is the row total divided by the rows per page, rounded up. Example: 3
            // rows per page against a total of 7 prints 1/3, 2/3 and 3/3.
            double totalRowsCount = 0;

            // When printing all rows, the total is Rows.Count minus 2 if the last row is the
            // new-row placeholder, and minus 1 otherwise; in the other case it is the number of
            // selected rows.
            if (_printAllRows)
            {
                var collection = _dgv.Rows;
                if (collection[collection.Count - 1].IsNewRow)
                {
                    totalRowsCount = _dgv.Rows.Count - 2;
                }
                else
                {
                    totalRowsCount = _dgv.Rows.Count - 1;
                }
            }
            else
            {
                totalRowsCount = _dgv.SelectedRows.Count;
            }

            string PageNum = _pageNo.ToString() + "/" + Math.Ceiling(totalRowsCount / (double)RowsPerPage).ToString();

            // The footer is centred horizontally within the margin and placed 31 pixels below the
            // bottom margin.
            e.Graphics.DrawString(PageNum, _dgv.Font,
                Brushes.Black, e.MarginBounds.Left + (e.MarginBounds.Width -
                e.Graphics.MeasureString(PageNum, _dgv.Font, e.MarginBounds.Width).Width) / 2,
                e.MarginBounds.Top + e.MarginBounds.Height + 31);
        }

    }

}
