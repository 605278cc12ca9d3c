/*
 * A Windows Forms window that opens a zipped waybill package, shows its template image with field
 * names drawn on it, and prints one waybill per order on paper of a custom size. A package can
 * arrive from the command line, the Open button or a drag-drop. UnzipFile extracts it into a
 * folder under Data, named by the static _flag, and read_post then loads post.xml and orders.xml
 * from that folder, fills in the size fields, computes scale and builds the preview. Printing is
 * driven by the operation field. The Print button prints the first page; each PrintPage removes
 * the first order from data_doc; each EndPrint starts the timer, which prints again three seconds
 * later until no orders remain. The calibration button prints a ruler page with field names at
 * their offset positions, so the X and Y offsets can be read off and entered before a real run.
 */
using System;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Drawing.Printing;
using DevComponents.DotNetBar;

namespace AutoPrint
{
    public class frmMain :Office2007Form
    {
        /// <summary>
        /// Tells PrintPage what to draw and EndPrint what to do next. PrintPage draws nothing
        /// unless the value is PrintAdjustPage or PrintPage.
        /// </summary>
        private enum Operation
        {
            None,
            OpenFile,
            PrintAdjustPage,
            PrintPage,
            PrintOver,
        }

        private System.ComponentModel.IContainer components = null;
        private Operation operation = Operation.None;
        /// <summary>
        /// Template image pixels per millimetre of paper height. It stays 1 until read_post loads a
        /// package that has a picture.
        /// </summary>
        private float scale = 1;
        private string file_name = null;
        /// <summary>
        /// Template settings: the printer/size, printer/pic, printer/kind and printer/item nodes.
        /// </summary>
        private XmlDocument post_doc = null;
        /// <summary>
        /// Order data under an "orders" root. draw_page removes each order it prints, so this
        /// document shrinks during a run.
        /// </summary>
        private XmlDocument data_doc = null;
        private PrintDocument print_doc;
        private PrintDialog printDialog1;
        private PictureBox pictureBox1;
        private ButtonX btn_print;
        private ButtonX btn_loading;
        private ButtonX btn_adjust;
        private DevComponents.DotNetBar.Controls.GroupPanel gp_params;
        private NumericUpDown ntxt_offset_x;
        private Label label1;
        private Label label3;
        private NumericUpDown ntxt_post_h;
        private NumericUpDown ntxt_post_w;
        private Label label4;
        private Label label2;
        private NumericUpDown ntxt_offset_y;
        private OpenFileDialog openFileDialog1;
        private string appPath;
        private Timer timer1;
        private Label lblPrintNumber;
        private Label lblName;
        private Label label6;
        private Label label5;

        /// <summary>
        /// Number of orders when the package was loaded, used in the count label and in the final
        /// message.
        /// </summary>
        private int PostCount;
        //标识
        private string currentShopname = null;
        /// <summary>
        /// Name of the current extraction folder under Data. Being static, it is shared by every
        /// instance of this form, and UnzipFile spares the folder whose path contains it.
        /// </summary>
        private static string _flag;
        /// <summary>
        /// Disposes the components container, which owns the timer, and then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region 窗体初始化

        /// <summary>
        /// Builds the layout and wires every event handler. The offset fields accept -200 up to the
        /// default maximum, and the size fields accept 0 to 500 mm. The timer interval of 3000 ms
        /// is the pause between waybills in a run.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.print_doc = new System.Drawing.Printing.PrintDocument();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btn_print = new DevComponents.DotNetBar.ButtonX();
            this.btn_loading = new DevComponents.DotNetBar.ButtonX();
            this.btn_adjust = new DevComponents.DotNetBar.ButtonX();
            this.gp_params = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.ntxt_post_h = new System.Windows.Forms.NumericUpDown();
            this.ntxt_post_w = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ntxt_offset_y = new System.Windows.Forms.NumericUpDown();
            this.ntxt_offset_x = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.lblPrintNumber = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.gp_params.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ntxt_post_h)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ntxt_post_w)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ntxt_offset_y)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ntxt_offset_x)).BeginInit();
            this.SuspendLayout();
            // 
            // printDialog1
            // 
            this.printDialog1.Document = this.print_doc;
            this.printDialog1.UseEXDialog = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Image = global::AutoPrint.Properties.Resources.printbg;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(898, 480);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.SizeChanged += new System.EventHandler(this.pictureBox1_SizeChanged);
            // 
            // btn_print
            // 
            this.btn_print.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btn_print.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_print.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btn_print.Location = new System.Drawing.Point(172, 720);
            this.btn_print.Name = "btn_print";
            this.btn_print.Size = new System.Drawing.Size(75, 23);
            this.btn_print.TabIndex = 5;
            this.btn_print.Text = "打印";
            this.btn_print.Click += new System.EventHandler(this.btn_print_Click);
            // 
            // btn_loading
            // 
            this.btn_loading.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btn_loading.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_loading.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btn_loading.Location = new System.Drawing.Point(10, 720);
            this.btn_loading.Name = "btn_loading";
            this.btn_loading.Size = new System.Drawing.Size(75, 23);
            this.btn_loading.TabIndex = 4;
            this.btn_loading.Text = "打开";
            this.btn_loading.Click += new System.EventHandler(this.btn_loading_Click);
            // 
            // btn_adjust
            // 
            this.btn_adjust.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btn_adjust.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_adjust.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btn_adjust.Location = new System.Drawing.Point(91, 720);
            this.btn_adjust.Name = "btn_adjust";
            this.btn_adjust.Size = new System.Drawing.Size(75, 23);
            this.btn_adjust.TabIndex = 6;
            this.btn_adjust.Text = "校准页";
            this.btn_adjust.Click += new System.EventHandler(this.btn_adjust_Click);
            // 
            // gp_params
            // 
            this.gp_params.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gp_params.CanvasColor = System.Drawing.SystemColors.Control;
            this.gp_params.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.gp_params.Controls.Add(this.lblPrintNumber);
            this.gp_params.Controls.Add(this.lblName);
            this.gp_params.Controls.Add(this.label6);
            this.gp_params.Controls.Add(this.label5);
            this.gp_params.Controls.Add(this.label3);
            this.gp_params.Controls.Add(this.ntxt_post_h);
            this.gp_params.Controls.Add(this.ntxt_post_w);
            this.gp_params.Controls.Add(this.label4);
            this.gp_params.Controls.Add(this.label2);
            this.gp_params.Controls.Add(this.ntxt_offset_y);
            this.gp_params.Controls.Add(this.ntxt_offset_x);
            this.gp_params.Controls.Add(this.label1);
            this.gp_params.Location = new System.Drawing.Point(0, 596);
            this.gp_params.Name = "gp_params";
            this.gp_params.Size = new System.Drawing.Size(898, 112);
            // 
            // 
            // 
            this.gp_params.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.gp_params.Style.BackColorGradientAngle = 90;
            this.gp_params.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.gp_params.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.gp_params.Style.BorderBottomWidth = 1;
            this.gp_params.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.gp_params.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.gp_params.Style.BorderLeftWidth = 1;
            this.gp_params.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.gp_params.Style.BorderRightWidth = 1;
            this.gp_params.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.gp_params.Style.BorderTopWidth = 1;
            this.gp_params.Style.Class = "";
            this.gp_params.Style.CornerDiameter = 4;
            this.gp_params.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.gp_params.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.gp_params.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.gp_params.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            // 
            // 
            // 
            this.gp_params.StyleMouseDown.Class = "";
            // 
            // 
            // 
            this.gp_params.StyleMouseOver.Class = "";
            this.gp_params.TabIndex = 8;
            this.gp_params.Text = "快递单打印参数";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(136, 34);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(11, 12);
            this.label3.TabIndex = 7;
            this.label3.Text = "x";
            // 
            // ntxt_post_h
            // 
            this.ntxt_post_h.Location = new System.Drawing.Point(150, 30);
            this.ntxt_post_h.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.ntxt_post_h.Name = "ntxt_post_h";
            this.ntxt_post_h.Size = new System.Drawing.Size(54, 21);
            this.ntxt_post_h.TabIndex = 6;
            // 
            // ntxt_post_w
            // 
            this.ntxt_post_w.Location = new System.Drawing.Point(75, 30);
            this.ntxt_post_w.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.ntxt_post_w.Name = "ntxt_post_w";
            this.ntxt_post_w.Size = new System.Drawing.Size(58, 21);
            this.ntxt_post_w.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 35);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 4;
            this.label4.Text = "快递单尺寸";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(136, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(11, 12);
            this.label2.TabIndex = 3;
            this.label2.Text = "x";
            // 
            // ntxt_offset_y
            // 
            this.ntxt_offset_y.Location = new System.Drawing.Point(150, 3);
            this.ntxt_offset_y.Minimum = new decimal(new int[] {
            200,
            0,
            0,
            -2147483648});
            this.ntxt_offset_y.Name = "ntxt_offset_y";
            this.ntxt_offset_y.Size = new System.Drawing.Size(54, 21);
            this.ntxt_offset_y.TabIndex = 2;
            // 
            // ntxt_offset_x
            // 
            this.ntxt_offset_x.Location = new System.Drawing.Point(75, 3);
            this.ntxt_offset_x.Minimum = new decimal(new int[] {
            200,
            0,
            0,
            -2147483648});
            this.ntxt_offset_x.Name = "ntxt_offset_x";
            this.ntxt_offset_x.Size = new System.Drawing.Size(58, 21);
            this.ntxt_offset_x.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "位移校准";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "prt快递单数据包|*.prt|压缩文件|*.zip|所有文件|*.*";
            // 
            // timer1
            // 
            this.timer1.Interval = 3000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(248, 4);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(77, 12);
            this.label5.TabIndex = 8;
            this.label5.Text = "快递单总数：";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(248, 32);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(77, 12);
            this.label6.TabIndex = 8;
            this.label6.Text = "快递单名称：";
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(331, 32);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(11, 12);
            this.lblName.TabIndex = 8;
            this.lblName.Text = "-";
            // 
            // lblPrintNumber
            // 
            this.lblPrintNumber.AutoSize = true;
            this.lblPrintNumber.Location = new System.Drawing.Point(331, 4);
            this.lblPrintNumber.Name = "lblPrintNumber";
            this.lblPrintNumber.Size = new System.Drawing.Size(11, 12);
            this.lblPrintNumber.TabIndex = 8;
            this.lblPrintNumber.Text = "0";
            // 
            // frmMain
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(898, 755);
            this.Controls.Add(this.gp_params);
            this.Controls.Add(this.btn_adjust);
            this.Controls.Add(this.btn_print);
            this.Controls.Add(this.btn_loading);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.Text = "打印快递单";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.frmMain_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.frmMain_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.gp_params.ResumeLayout(false);
            this.gp_params.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ntxt_post_h)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ntxt_post_w)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ntxt_offset_y)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ntxt_offset_x)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region 窗体加载
        /// <summary>
        /// 主窗体加载
        /// </summary>
        public frmMain()
        {
            // The controls must exist before the print handlers are attached and before read_post
            // writes into the fields and the picture box.
            InitializeComponent();
            appPath = Application.StartupPath;//获得当前应用程序目录
            // Both documents start empty, so the Print and calibration checks find no nodes and
            // refuse to run until a package is loaded.
            post_doc = new XmlDocument();
            data_doc = new XmlDocument();
            // StandardPrintController prints without the built-in progress dialog, which matters
            // because pages are sent repeatedly by the timer.
            print_doc.PrintController = new StandardPrintController();
            // Print raises PrintPage for the page and then EndPrint; together these handlers carry
            // a run from one order to the next.
            print_doc.PrintPage += new PrintPageEventHandler(print_doc_PrintPage);
            print_doc.EndPrint += new PrintEventHandler(print_doc_EndPrint);
            
            // A package passed on the command line is opened during construction, before the form
            // is shown.
            if (!string.IsNullOrEmpty(Program.open_file))
            {
                // read_post runs only when extraction succeeded, so a bad package given at startup
                // shows a single error message.
                if (UnzipFile(Program.open_file))
                    read_post();
            }

        }

        /// <summary>
        /// 主窗体加载
        /// </summary>
        public frmMain(string shopName)
        {
            // Does the same setup as the parameterless constructor and also stores the given shop
            // name.
            InitializeComponent();
            appPath = Application.StartupPath;//获得当前应用程序目录
            currentShopname = shopName;
            post_doc = new XmlDocument();
            data_doc = new XmlDocument();
            print_doc.PrintController = new StandardPrintController();
            print_doc.PrintPage += new PrintPageEventHandler(print_doc_PrintPage);
            print_doc.EndPrint += new PrintEventHandler(print_doc_EndPrint);

            if (!string.IsNullOrEmpty(Program.open_file))
            {
                if (UnzipFile(Program.open_file))
                    read_post();
            }

        }
        /// <summary>
        /// 解压打开文件
        /// </summary>
        /// <param name="file">文件名</param>
        /// <returns>操作结果</returns>
        private bool UnzipFile(string file)
        {
            //打开文件时，先删除已有的历史数据（包括当前打开的数据文件），如果正在使用，则删除失败，不处理。
            if (Directory.Exists(appPath + "\\Data"))
            {
                // Only the immediate subfolders of Data are considered, and loose files in Data
                // are left alone.
                string[] dirs = Directory.GetDirectories(appPath + "\\Data");

                //删除缓存文件夹
                foreach (string path in dirs)
                {
                    try
                    {
                        // Deletes every earlier extraction except the folder of the package in
                        // use; folders that are locked are left for a later run.
                        if (Directory.Exists(path) && (_flag == null || !path.Contains(_flag)))
                        {
                            // Deletes recursively. Locked files throw, and the catch below
                            // swallows the error so the next folder is still tried.
                            Directory.Delete(path, true);
                        }
                    }
                    catch { }
                }
            }
            // Each opened package gets a folder named by the current second. Two opens within the
            // same second reuse and overwrite the same folder.
            _flag = DateTime.Now.ToString("yyyyMMddHHmmss");
            // _flag changes before extraction starts. If extraction then fails, read_post still
            // looks in this new, possibly empty folder.
            string dataDir = string.Format("{0}\\Data\\{1}", appPath, _flag);
            if (!Directory.Exists(dataDir)) Directory.CreateDirectory(dataDir);
            try
            {
                // ZipInputStream reads entries one after another, and the using block closes the
                // underlying file stream.
                using (ZipInputStream sourceZip = new ZipInputStream(File.OpenRead(file)))
                {
                    ZipEntry ZipEn;
                    // GetNextEntry returns null after the last entry and moves the stream to the
                    // start of the next entry's data.
                    while ((ZipEn = sourceZip.GetNextEntry()) != null)
                    {
                        // Entry paths are flattened to bare file names, so same-named files in
                        // different zip folders overwrite one another.
                        string name = Path.GetFileName(ZipEn.Name);
                        // Directory entries yield an empty file name and are not written.
                        if (name != string.Empty)
                        {
                            // An entry with zero compressed size is skipped; the entries after
                            // it are still written.
                            if (ZipEn.CompressedSize == 0)
                                continue;

                            // File.Create overwrites an existing file with the same name in the
                            // folder.
                            using (FileStream fs = File.Create(string.Format("{0}\\{1}", dataDir, name)))
                            {
                                int len = 2048;
                                byte[] bts = new byte[2048];
                                while (true)
                                {
                                    // Read returns data of the current entry only, and 0 when that
                                    // entry ends. For example, a 5000-byte entry is copied as
                                    // 2048, 2048 and 904 bytes, and then the loop exits.
                                    len = sourceZip.Read(bts, 0, bts.Length);
                                    if (len > 0)
                                        fs.Write(bts, 0, len);
                                    else
                                        break;
                                }
                            }
                        }
                    }
                    // This explicit Close sits inside the using block, which disposes the stream
                    // again on exit.
                    sourceZip.Close();
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing file, a corrupt archive or a locked output file,
                // ends up here. Files already extracted stay in the folder.
                MessageBox.Show("文件打开错误，请先关闭再重新打开！" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 打印快递单
        /// </summary>
        /// <param name="sender">按钮</param>
        /// <param name="e">事件</param>
        private void btn_print_Click(object sender, EventArgs e)
        {
            // Printing needs both the orders root and the printer/size node; the check fails for a
            // package that was never loaded or that failed to load.
            if (!(data_doc.SelectSingleNode("orders") != null && post_doc.SelectSingleNode("printer/size") != null))
            {
                // The button is still enabled at this point, so an early return needs no
                // re-enable.
                MessageBoxEx.Show("数据文件出错，请打开新的数据文件！");
                return;
            }
            // Disabled while the check, the dialog and the first page run. The empty-data branch
            // below must re-enable it before returning.
            this.btn_print.Enabled = false;
            if (!(data_doc.SelectSingleNode("orders").ChildNodes.Count > 0))
            {
                MessageBoxEx.Show("快递单数据为空，请打开新的数据文件！");
                this.btn_print.Enabled = true;
                return;
            }
            // The dialog is bound to print_doc, so the printer chosen here also stays in effect
            // for the timer-driven pages.
            if (printDialog1.ShowDialog() == DialogResult.OK)
            {
                print_doc.DocumentName = "快递单";
                // The field values are millimetres and are converted to the hundredths of an inch
                // that PaperSize expects. For example, 230 mm becomes 906.
                PaperSize size = new PaperSize("post", mm2inper((double)ntxt_post_w.Value), mm2inper((double)ntxt_post_h.Value));
                // RawKind 150 is set alongside the explicit width and height to describe a custom
                // paper size.
                size.RawKind = 150;
                print_doc.DefaultPageSettings.PaperSize = size;
                // The operation must be set before Print, because PrintPage and EndPrint choose
                // what to draw and what to do next from it.
                operation = Operation.PrintPage;
                // Print sends a single page, since HasMorePages is never set; later waybills are
                // sent by the timer after EndPrint.
                print_doc.Print();
            }
            // Enabled again as soon as Print returns for the first page, while the remaining pages
            // follow on the timer.
            this.btn_print.Enabled = true;
        }

        /// <summary>
        /// 打印完成
        /// </summary>
        /// <param name="sender">打印机</param>
        /// <param name="e">参数</param>
        private void print_doc_EndPrint(object sender, PrintEventArgs e)
        {
            // During a waybill run the timer restarts printing for the next order. A calibration
            // print falls through both branches and does nothing.
            if (operation == Operation.PrintPage)
            {
                // The timer waits one interval and then calls Print again; operation is still
                // PrintPage then.
                timer1.Start();
            }
            else if (operation == Operation.PrintOver)
            {
                // Reached only after draw_page has printed the last order. The total is the count
                // taken at load time.
                MessageBoxEx.Show(string.Format("打印完成，共打印快递单{0}张", PostCount));
            }
        }

        /// <summary>
        /// 输出每一张快递单
        /// </summary>
        /// <param name="sender">打印机</param>
        /// <param name="e">打印边距</param>
        private void print_doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Graphics on the printer page, whose default unit is hundredths of an inch; the draw
            // methods convert to that unit.
            Graphics g = e.Graphics;
            int w = e.PageBounds.Width;
            int h = e.PageBounds.Height;
            // PageBounds size is in hundredths of an inch and only sizes the calibration ruler.
            if (operation == Operation.PrintAdjustPage)
            {
                // Calibration draws rulers and field names but removes no orders.
                draw_adjustPage(g, w, h);
            }
            else if (operation == Operation.PrintPage)
            {
                // Each real page takes exactly one order from data_doc.
                draw_page(g, w, h);
            }
        }

        /// <summary>
        /// 读取配置文件和图像数据
        /// </summary>
        private void read_post()
        {
            try
            {
                // Both files must sit directly in the current extraction folder; the zip
                // flattening in UnzipFile puts them there whatever folders they had in the
                // archive.
                post_doc.Load(string.Format("{0}\\Data\\{1}\\post.xml", appPath, _flag));
                data_doc.Load(string.Format("{0}\\Data\\{1}\\orders.xml", appPath, _flag));
                // The total is taken here, before printing removes orders, so the final message
                // reports the original count.
                PostCount = data_doc.SelectSingleNode("orders").ChildNodes.Count;

            }
            catch (Exception e)
            {
                // Returns before the size fields, the preview and the labels change, so they still
                // show the earlier package.
                MessageBoxEx.Show(string.Format("读取文件出错：{0}", e.Message));
                return;
            }
            //显示快递单尺寸        
            XmlNode node = post_doc.SelectSingleNode("printer/size");
            if (node != null)
            {
                // The size node holds "width:height" in millimetres; both parts must parse and
                // stay within the 0-500 range of the fields, or assigning Value throws.
                string[] arr = node.InnerText.Split(':');
                // The fields are assigned before scale is computed below, which divides by the
                // height.
                ntxt_post_w.Value = decimal.Parse(arr[0]);
                ntxt_post_h.Value = decimal.Parse(arr[1]);
            }
            node = post_doc.SelectSingleNode("printer/pic");
            if (node != null)
            {
                // The file's image is copied into a new Bitmap and then disposed, so the file on
                // disk is not kept open and the copy can be drawn on.
                Image BackImage;
                using (Image file = System.Drawing.Image.FromFile(Path.Combine(appPath, "Data", _flag, node.InnerText)))
                    BackImage = new Bitmap(file);
                // Pixels per millimetre of paper height, used later to turn template pixel
                // positions into paper units. Example: a 1000 px tall image on 100 mm paper gives
                // 10. The paper height must be loaded above first and must not be zero.
                scale = (float)(System.Convert.ToDecimal(BackImage.Height) / ntxt_post_h.Value);
                // Field names are drawn onto the preview copy only; the printed pages never use
                // this bitmap.
                Graphics g = Graphics.FromImage(BackImage);
                Brush brush = new SolidBrush(Color.Black);
                // Each printer/item node describes one field: name, fontsize, border, italic and
                // position.
                foreach (XmlNode item in post_doc.SelectNodes("printer/item"))
                {
                    // The same parsing of item nodes is repeated in draw_adjustPage and draw_page,
                    // so a change to the template format must be made in all three places.
                    string name = item.SelectSingleNode("name").InnerText.Trim();
                    // The display name is the part before the first '_'; a name without '_' makes
                    // Substring throw.
                    name = name.Substring(0, name.IndexOf('_'));

                    string fontsize = item.SelectSingleNode("fontsize").InnerText.Trim();
                    System.Drawing.FontStyle fontstyle = System.Drawing.FontStyle.Regular;
                    // A value of "1" in border turns on bold and a value of "1" in italic turns on
                    // italic; any other text leaves the style unchanged.
                    if (item.SelectSingleNode("border").InnerText.Trim() == "1")
                        fontstyle |= FontStyle.Bold;
                    if (item.SelectSingleNode("italic").InnerText.Trim() == "1")
                        fontstyle |= FontStyle.Italic;
                    // Template font sizes are treated as pixels and scaled by 3/4 to points, which
                    // is 96 px to 72 pt per inch.
                    Font font = new System.Drawing.Font("宋体",float.Parse(fontsize)*3/4, fontstyle);

                    // The position holds width:height:x:y in template image pixels.
                    string[] arr = item.SelectSingleNode("position").InnerText.Split(':');
                    // Five extra units of width give the text box some slack, so a string that
                    // just fits is not wrapped or clipped. The print paths add the same padding
                    // before converting.
                    float wd = float.Parse(arr[0]) + 5f;
                    float ht = float.Parse(arr[1]);
                    float x = float.Parse(arr[2]);
                    float y = float.Parse(arr[3]);
                    // Drawn in raw image pixels without conversion, so the names sit on the
                    // preview exactly where the template places them.
                    g.DrawString(name, font, brush, new RectangleF(x, y, wd, ht));
                    font.Dispose();
                }
                // The previous package's picture is released once the new one shows.
                Image previous = pictureBox1.Image;
                // The picture box auto-sizes to the new image, and a size change resizes the form
                // through pictureBox1_SizeChanged.
                pictureBox1.Image = BackImage;
                if (previous != null)
                    previous.Dispose();
                // The brush and the Graphics are released only after all the names are drawn,
                // since every item reuses them.
                brush.Dispose();
                g.Dispose();

            }
            // The kind node supplies the waybill name shown in the panel. Without it, the label
            // keeps its earlier text.
            node = post_doc.SelectSingleNode("printer/kind");
            if (node != null)
            {
                lblName.Text = node.InnerText;
            }
            // Shown even when no picture or kind node exists, as long as both files loaded.
            lblPrintNumber.Text =  PostCount +"个";
        }
        #endregion

        #region 打开快递单数据

        /// <summary>
        /// 打开快递单数据表
        /// </summary>
        /// <param name="sender">打开按钮</param>
        /// <param name="e">事件</param>
        private void btn_loading_Click(object sender, EventArgs e)
        {
            // Nothing happens if the dialog is cancelled; the current package stays loaded.
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The return value is not checked, so read_post runs even when extraction failed
                // and reports its own load error.
                UnzipFile(openFileDialog1.FileName);
                read_post();
            }
        }

        /// <summary>
        /// 窗体大小变化
        /// </summary>
        /// <param name="sender">窗体</param>
        /// <param name="e">对象</param>
        private void pictureBox1_SizeChanged(object sender, EventArgs e)
        {
            // The extra 192 pixels leave room below the image for the parameter panel and the
            // buttons.
            this.Size = new Size(pictureBox1.Image.Width, pictureBox1.Image.Height + 192);
        }

        #endregion

        #region 绘制快递单

        /// <summary>
        /// 绘制位移校准格
        /// </summary>
        /// <param name="g">快递单</param>
        /// <param name="w">宽度</param>
        /// <param name="h">高度</param>
        private void draw_adjustPage(Graphics g, int w, int h)
        {
            // The pen shares the black brush and draws every ruler line.
            Brush brush = new SolidBrush(Color.Black);
            Pen pen = new Pen(brush);
            //打印第一行标点
            System.Drawing.Point p1 = new Point();
            System.Drawing.Point p2 = new Point();
            p1.X = 0;
            p1.Y = 0;
            p2.X = w;
            p2.Y = 0;
            // This line along the top edge is the origin of the horizontal ruler.
            g.DrawLine(pen, p1, p2);
            // Ruler ticks every 10 units (0.1 inch), with a long tick and a label every 50, used
            // to read off the offsets to enter.
            for (int x = 10; x <= w; x += 10)
            {
                // For example, x = 50 gets a 20-unit tick and the label "50", while x = 60 gets
                // only a 10-unit tick.
                if (x % 50 == 0)
                {
                    p1.X = x;
                    p1.Y = 0;
                    p2.X = x;
                    p2.Y = 20;
                    g.DrawLine(pen, p1, p2);
                    // The label starts 5 units left of its tick so the number sits roughly centred
                    // below it. A new Font is created for every label.
                    g.DrawString(x.ToString(), new Font("宋体", 9), brush, new PointF(x - 5, 22));
                }
                else
                {
                    p1.X = x;
                    p1.Y = 0;
                    p2.X = x;
                    p2.Y = 10;
                    g.DrawLine(pen, p1, p2);
                }
            }
            //打印第一列标点
            p1.X = 0;
            p1.Y = 0;
            p2.X = 0;
            p2.Y = h;
            // The vertical ruler down the left edge follows the same pattern as the horizontal
            // one, with labels to the right of the ticks.
            g.DrawLine(pen, p1, p2);
            for (int y = 10; y <= h; y += 10)
            {
                if (y % 50 == 0)
                {
                    p1.X = 0;
                    p1.Y = y;
                    p2.X = 20;
                    p2.Y = y;
                    // The label is 5 units above the tick line so it sits roughly level with it.
                    g.DrawString(y.ToString(), new Font("宋体", 9), brush, new PointF(22, y - 5));
                    g.DrawLine(pen, p1, p2);
                }
                else
                {
                    p1.X = 0;
                    p1.Y = y;
                    p2.X = 10;
                    p2.Y = y;
                    g.DrawLine(pen, p1, p2);
                }
            }
            //获得快递单图片标签元素
            XmlNode picnode = post_doc.SelectSingleNode("printer/pic");
            if (picnode != null)
            {
                // The rulers are drawn without the offsets while the names are shifted by them, so
                // comparing the two shows where the offsets move the text.
                foreach (XmlNode item in post_doc.SelectNodes("printer/item"))
                {
                    string name = item.SelectSingleNode("name").InnerText.Trim();
                    name = name.Substring(0, name.IndexOf('_'));
                    string fontsize = item.SelectSingleNode("fontsize").InnerText.Trim();
                    System.Drawing.FontStyle fontstyle = System.Drawing.FontStyle.Regular;
                    if (item.SelectSingleNode("border").InnerText.Trim() == "1")
                        fontstyle |= FontStyle.Bold;
                    if (item.SelectSingleNode("italic").InnerText.Trim() == "1")
                        fontstyle |= FontStyle.Italic;
                    // The font sizing matches read_post and draw_page, so the calibration text has
                    // the same size as the printed text.
                    Font font = new System.Drawing.Font("宋体", float.Parse(fontsize) * 3 / 4, fontstyle);

                    string[] arr = item.SelectSingleNode("position").InnerText.Split(':');
                    // Same pixel-to-hundredths-of-an-inch conversion as draw_page, so the
                    // calibration page shows field names exactly where order text will land.
                    float wd = (float)((float.Parse(arr[0]) + 5) / scale / 2.54 * 10);
                    float ht = (float)(float.Parse(arr[1]) / scale / 2.54 * 10);
                    float x = (float)(float.Parse(arr[2]) / scale / 2.54 * 10 + System.Convert.ToDouble(ntxt_offset_x.Value));
                    float y = (float)(float.Parse(arr[3]) / scale / 2.54 * 10 + System.Convert.ToDouble(ntxt_offset_y.Value));
                    // NoClip lets text that overflows its box still print instead of being cut at
                    // the edge.
                    g.DrawString(name, font, brush, new RectangleF(x, y, wd, ht), new StringFormat(StringFormatFlags.NoClip));
                }
            }

        }

        /// <summary>
        /// 绘制快递单内容
        /// </summary>
        /// <param name="g">快递单</param>
        /// <param name="w">宽度</param>
        /// <param name="h">高度</param>
        private void draw_page(Graphics g, int w, int h)
        {
            // The pen is created and disposed but not used for drawing on waybill pages.
            Brush brush = new SolidBrush(Color.Black);
            Pen pen = new Pen(brush);
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            // This stays null when no orders are left, and then the page prints blank.
            XmlNode orderNode = null;
            //移除当前快递单
            if (data_doc.SelectSingleNode("orders").ChildNodes.Count > 0)
            {
                orderNode = data_doc.SelectSingleNode("orders").ChildNodes[0];
                // Orders print in document order: the first child is taken and removed. When this
                // removal empties the list, operation becomes PrintOver, so EndPrint for this last
                // page shows the summary instead of restarting the timer.
                data_doc.SelectSingleNode("orders").RemoveChild(orderNode);
            }
            //数据移除完成
            if (data_doc.SelectSingleNode("orders").ChildNodes.Count <= 0)
                operation = Operation.PrintOver;
            //输出快递单
            if (orderNode != null)
            {
                // The order text is placed where the template's items are, one item at a time.
                foreach (XmlNode item in post_doc.SelectNodes("printer/item"))
                {
                    string name = item.SelectSingleNode("name").InnerText.Trim();
                    name = name.Substring(0, name.IndexOf('_'));
                    // Orders are matched to template items by the prefix before '_'; template
                    // items with no matching order field are skipped, not drawn empty.
                    XmlNode itemdata = orderNode.SelectSingleNode("item[name='" + name + "']");
                    if (itemdata == null)
                        continue;
                    // The child node named rename holds the text that is printed for this field.
                    string text = itemdata.SelectSingleNode("rename").InnerText;
                    string fontsize = item.SelectSingleNode("fontsize").InnerText.Trim();
                    System.Drawing.FontStyle fontstyle = System.Drawing.FontStyle.Regular;
                    if (item.SelectSingleNode("border").InnerText.Trim() == "1")
                        fontstyle |= FontStyle.Bold;
                    if (item.SelectSingleNode("italic").InnerText.Trim() == "1")
                        fontstyle |= FontStyle.Italic;
                    Font font = new System.Drawing.Font("宋体", float.Parse(fontsize) * 3 / 4, fontstyle);
                    string[] arr = item.SelectSingleNode("position").InnerText.Split(':');
                    // Template positions are image pixels: dividing by scale gives millimetres,
                    // and /2.54*10 gives hundredths of an inch, the printer Graphics unit.
                    // Example: with scale 10, x = 200 px is 20 mm, which is about 78.7 units, plus
                    // the X offset.
                    float wd = (float)((float.Parse(arr[0]) + 5) / scale / 2.54 * 10);
                    float ht = (float)(float.Parse(arr[1]) / scale / 2.54 * 10);
                    float x = (float)(float.Parse(arr[2]) / scale / 2.54 * 10 + System.Convert.ToDouble(ntxt_offset_x.Value));
                    float y = (float)(float.Parse(arr[3]) / scale / 2.54 * 10 + System.Convert.ToDouble(ntxt_offset_y.Value));
                    // The offsets shift every field equally, in hundredths of an inch.
                    g.DrawString(text, font, brush, new RectangleF(x, y, wd, ht), format);
                    font.Dispose();
                }
            }
            // The disposals run after drawing whether or not an order was printed.
            format.Dispose();
            pen.Dispose();
            brush.Dispose();

        }

        /// <summary>
        /// 打印校准页
        /// </summary>
        /// <param name="sender">校准页按钮</param>
        /// <param name="e">对象</param>
        private void btn_adjust_Click(object sender, EventArgs e)
        {
            // Uses the same check as printing, but there is no test for empty orders, so
            // calibration works even when every order has been printed.
            if (!(data_doc.SelectSingleNode("orders") != null && post_doc.SelectSingleNode("printer/size") != null))
            {
                MessageBoxEx.Show("数据文件出错，请打开新的数据文件！");
                return;
            }
            // Disabled while the dialog and the single calibration page run, and enabled again
            // below in every case.
            this.btn_adjust.Enabled = false;
            if (printDialog1.ShowDialog() == DialogResult.OK)
            {
                print_doc.DocumentName = "校准页";
                PaperSize size = new PaperSize("post", mm2inper((double)ntxt_post_w.Value), mm2inper((double)ntxt_post_h.Value));
                size.RawKind = 150;
                print_doc.DefaultPageSettings.PaperSize = size;
                // EndPrint matches neither branch for this value, so no timer starts and no
                // message appears.
                operation = Operation.PrintAdjustPage;
                print_doc.Print();
            }
            this.btn_adjust.Enabled = true;
        }

        #endregion

        #region 拖拽效果
        private void frmMain_DragEnter(object sender, DragEventArgs e)
        {
            // Only a file drop shows the Move cursor, and anything else is refused before it
            // reaches DragDrop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Move;
            else
                e.Effect = DragDropEffects.None;

        }

        private void frmMain_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped file is used, and the extension check is case-sensitive, so
            // ".PRT" is rejected.
            string strFile = ((Array)e.Data.GetData(DataFormats.FileDrop, false)).GetValue(0).ToString();
            // GetExtension includes the leading dot, which the comparison below relies on.
            string ext = Path.GetExtension(strFile);
            if (ext == ".prt")
            {
                // Records the dropped path; the load itself goes through the same two steps as the
                // Open button.
                file_name = strFile;
                // As with the Open button, read_post still runs when extraction fails.
                UnzipFile(strFile);
                read_post();
            }
            else
            {
                MessageBoxEx.Show("错误的文件格式！");
            }
        }
        #endregion

        #region 定时打印
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopped first so that each tick prints exactly one page. Only the next EndPrint
            // starts the timer again.
            timer1.Stop();
            // Reuses the printer and the paper size set by the Print button; operation is still
            // PrintPage, so the next order is drawn.
            print_doc.Print();
        }
        #endregion

        #region 计量单位转换
        /// <summary>
        /// Converts millimetres to the hundredths of an inch that PaperSize expects. Example: 100
        /// mm / 2.54 * 10 = 393.7, rounded to 394.
        /// </summary>
        private int mm2inper(double mm)
        {
            // Convert.ToInt32 rounds to the nearest integer, and exact halves go to the even
            // value.
            return System.Convert.ToInt32(mm / 2.54 * 10);
        }
        #endregion


    }
}
