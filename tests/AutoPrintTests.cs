/*
 * Drives AutoPrint's frmMain through its own window and checks what it shows, prints and reports.
 * Package writes a zip file holding post.xml (courier kind, paper size, template name and field
 * layout), orders.xml and a white PNG template. Run sets Program.open_file, builds the form on its
 * own STA thread with its own message loop, and performs each test's action once the window shows.
 * A timer then records message-box text, accepts open dialogs and closes the window when the
 * test's condition holds. The tests read and raise frmMain's private members by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AutoPrint;
using Xunit;

namespace Tests
{
    public class AutoPrintTests
    {
        /// <summary>
        /// Two orders, each with the same two item names, so counts and previews can be checked per
        /// order.
        /// </summary>
        const string Orders = "<orders>"
            + "<order><item><name>收件人</name><rename>张三</rename></item><item><name>电话</name><rename>13800000001</rename></item></order>"
            + "<order><item><name>收件人</name><rename>李四</rename></item><item><name>电话</name><rename>13800000002</rename></item></order>"
            + "</orders>";

        /// <summary>Writes a waybill package: post.xml, orders.xml and a 400x200 template for 100x50 mm paper.</summary>
        static string Package(string kind, string orders)
        {
            // The first test expects dark pixels inside the rectangle at left 40, top 40, 120 wide
            // and 24 high, the area named by the first field's four position numbers; that field
            // also has border 1.
            string post = "<printer><kind>" + kind + "</kind><size>100:50</size><pic>bg.png</pic>"
                + "<item><name>收件人_1</name><fontsize>16</fontsize><border>1</border><italic>0</italic><position>120:24:40:40</position></item>"
                + "<item><name>电话_2</name><fontsize>16</fontsize><border>0</border><italic>1</italic><position>120:24:40:100</position></item>"
                + "</printer>";
            // A fresh name for each call keeps packages from different tests apart; the files are
            // not deleted afterwards.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".prt");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                Add(zip, "post.xml", Encoding.UTF8.GetBytes(post));
                Add(zip, "orders.xml", Encoding.UTF8.GetBytes(orders));
                // 400x200 pixels on 100x50 mm paper is 4 pixels per millimetre; the first test
                // expects the preview at this same size.
                using (Bitmap template = new Bitmap(400, 200))
                using (MemoryStream png = new MemoryStream())
                {
                    // A new Bitmap starts as transparent black, whose GetBrightness is 0, so
                    // without this Clear every pixel would count as dark in DarkPixels.
                    using (Graphics g = Graphics.FromImage(template))
                        g.Clear(Color.White);
                    template.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                    Add(zip, "bg.png", png.ToArray());
                }
            }
            return file;
        }

        static void Add(ZipArchive zip, string name, byte[] data)
        {
            using (Stream entry = zip.CreateEntry(name).Open())
                entry.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Reads a private instance field of frmMain by name; a wrong name gives a
        /// NullReferenceException and a wrong T gives an InvalidCastException.
        /// </summary>
        static T Field<T>(Form form, string name)
        {
            return (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Starts frmMain as Program does with the package on its command line, does what the user does
        /// once the window shows, and answers its dialogs: OK to the print dialog, and each message box
        /// read and closed. The window closes when done says so; returns the messages shown.
        /// </summary>
        static List<string> Run(string package, Action<Form> act, Func<Form, List<string>, bool> done)
        {
            // messages and error are written on the window's thread and read here only after Join
            // returns.
            List<string> messages = new List<string>();
            Exception error = null;
            // Windows Forms needs an STA thread running its own message loop, so the form gets a
            // dedicated thread instead of the test runner's.
            Thread thread = new Thread(() =>
            {
                try
                {
                    // Program is internal to AutoPrint, so open_file is set by reflection, and
                    // before frmMain is constructed because the form reads it on creation; null
                    // means no package.
                    typeof(frmMain).Assembly.GetType("AutoPrint.Program").GetField("open_file").SetValue(null, package);
                    Form form = new frmMain();
                    // A Windows Forms timer ticks on the window's thread, so its handler may touch
                    // the forms directly, every 200 ms.
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        // The window is closed only from its own loop, with no dialog shown.
                        bool idle = true;
                        // OpenForms is copied first because clicking a dialog's accept button can
                        // close it and change the collection during the loop.
                        foreach (Form open in new ArrayList(Application.OpenForms))
                        {
                            // idle turns false while any other form is visible, that is, while a
                            // dialog is showing.
                            idle &= open == form || !open.Visible;
                            // Only the message-box form has a msgbox_text field; its text is
                            // recorded, and the same pass clicks its accept button to close it.
                            FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            if (text != null)
                                messages.Add((string)text.GetValue(open));
                            // This is how the print dialog is answered with OK and each message
                            // box is dismissed.
                            if (open != form && open.AcceptButton != null)
                                open.AcceptButton.PerformClick();
                        }
                        bool finished;
                        // done may run assertions; a failure is kept in error and ends the run so
                        // the test does not wait out the timeout.
                        try
                        {
                            finished = done(form, messages);
                        }
                        catch (Exception failure)
                        {
                            error = failure;
                            finished = true;
                        }
                        if (finished && idle)
                        {
                            timer.Stop();
                            form.Close();
                        }
                    };
                    // The timer starts before act, because a click in act can block in a modal
                    // dialog; the modal loop still dispatches the ticks that answer it.
                    form.Shown += (s, e) => { timer.Start(); act(form); };
                    Application.Run(form);
                    timer.Dispose();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            // STA must be set before Start; it cannot be changed once the thread is running.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A window that never finishes fails the test after 60 seconds instead of hanging the
            // run.
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the window did not finish");
            // An exception from the window's thread surfaces here as a failed assertion on the
            // test thread.
            Assert.Null(error);
            return messages;
        }

        [Fact]
        public void A_package_opened_from_the_command_line_or_dropped_shows_its_waybills()
        {
            // The second package has a single empty order, so a drop can be seen to replace the
            // first package's kind and count.
            string first = Package("顺丰速运", Orders);
            string second = Package("圆通速递", "<orders><order /></orders>");
            string kindAfterDrop = null;
            // done runs on every tick: the first tick checks the opened package and drops the
            // second, returning false; the next tick sees kindAfterDrop set and lets the window
            // close.
            Run(first, form => { }, (form, messages) =>
            {
                if (kindAfterDrop != null)
                    return true;
                // The count label shows the number of orders, 2 here, followed by a suffix.
                Assert.Equal("2个", Field<Label>(form, "lblPrintNumber").Text);
                Assert.Equal("顺丰速运", Field<Label>(form, "lblName").Text);
                // The paper-size boxes take the two numbers of the size element, 100 by 50.
                Assert.Equal(100m, Field<NumericUpDown>(form, "ntxt_post_w").Value);
                Assert.Equal(50m, Field<NumericUpDown>(form, "ntxt_post_h").Value);
                Bitmap preview = (Bitmap)Field<PictureBox>(form, "pictureBox1").Image;
                Assert.Equal(new Size(400, 200), preview.Size);
                // Passes if at least one pixel in the first field's area is dark, i.e. something
                // was drawn onto the white template there.
                Assert.Contains(true, DarkPixels(preview, new Rectangle(40, 40, 120, 24)));

                // The drop handler is invoked directly, with arguments built the way a real file
                // drop delivers them.
                Drop(form, second);
                kindAfterDrop = Field<Label>(form, "lblName").Text + Field<Label>(form, "lblPrintNumber").Text;
                return false;
            });
            // After the drop the kind is the second package's and the count is 1, from its single
            // order.
            Assert.Equal("圆通速递1个", kindAfterDrop);
        }

        /// <summary>
        /// Yields one flag per pixel of the area, true when its brightness is below 0.5.
        /// </summary>
        static IEnumerable<bool> DarkPixels(Bitmap image, Rectangle area)
        {
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    yield return image.GetPixel(x, y).GetBrightness() < 0.5f;
        }

        static void Drop(Form form, string file)
        {
            // A FileDrop DataObject carries an array of paths; key state and coordinates are 0,
            // and Move is both the allowed and the chosen effect.
            DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
            // frmMain_DragDrop is private, so it is found and invoked by reflection, with the form
            // as sender.
            typeof(frmMain).GetMethod("frmMain_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, drop });
        }

        [Fact]
        public void Printing_sends_a_page_for_each_waybill_then_reports_the_count()
        {
            int pages = 0;
            List<string> messages = Run(Package("顺丰速运", Orders), form =>
            {
                // The handler is attached before the click so it counts every page that the
                // document prints.
                Field<PrintDocument>(form, "print_doc").PrintPage += (s, e) => pages++;
                // Done is set when the first message shows, which is the completion report after
                // printing.
                Field<Button>(form, "btn_print").PerformClick();
            }, (form, shown) => shown.Count > 0);

            // One page per order: 2 orders give 2 pages.
            Assert.Equal(2, pages);
            // Exactly one message box appears, with the printed count, 2, in its text.
            Assert.Equal(new[] { "打印完成，共打印快递单2张" }, messages);
        }

        [Fact]
        public void The_calibration_page_prints_once_and_keeps_the_waybills()
        {
            // left starts at -1 so the assertion fails if done never read the order count.
            int pages = 0, ends = 0;
            int left = -1;
            List<string> messages = Run(Package("顺丰速运", Orders), form =>
            {
                PrintDocument document = Field<PrintDocument>(form, "print_doc");
                document.PrintPage += (s, e) => pages++;
                document.EndPrint += (s, e) => ends++;
                Field<Button>(form, "btn_adjust").PerformClick();
            }, (form, shown) =>
            {
                // The order count is read on each tick; the calibration page must leave both
                // orders in the loaded data.
                left = Field<XmlDocument>(form, "data_doc").SelectSingleNode("orders").ChildNodes.Count;
                // Waits for EndPrint, since the calibration page shows no message to wait for.
                return ends > 0;
            });

            // A single page regardless of the two orders, no orders removed, and no message box.
            Assert.Equal(1, pages);
            Assert.Equal(2, left);
            Assert.Empty(messages);
        }

        [Fact]
        public void Missing_or_empty_data_and_a_wrong_file_are_refused_with_a_message()
        {
            // With no package opened, print and calibrate each show the same message; the first
            // box is closed by the timer while the click waits on it, then the second click runs.
            Assert.Equal(new[] { "数据文件出错，请打开新的数据文件！", "数据文件出错，请打开新的数据文件！" }, Run(null, form =>
            {
                Field<Button>(form, "btn_print").PerformClick();
                Field<Button>(form, "btn_adjust").PerformClick();
            }, (form, shown) => shown.Count == 2));

            // An orders element with no order gives a different message from no data at all.
            Assert.Equal(new[] { "快递单数据为空，请打开新的数据文件！" }, Run(Package("顺丰速运", "<orders />"),
                form => Field<Button>(form, "btn_print").PerformClick(), (form, shown) => shown.Count == 1));

            // The dropped path names a .zip in the temp folder that this test never creates; one
            // message is expected and nothing is loaded.
            Assert.Equal(new[] { "错误的文件格式！" }, Run(null,
                form => Drop(form, Path.Combine(Path.GetTempPath(), "orders.zip")), (form, shown) => shown.Count == 1));
        }
    }
}
