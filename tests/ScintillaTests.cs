using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Talvoria.Scintilla;
using Xunit;

namespace CalnoDor.Tests
{
    public class ScintillaTests
    {
        [Fact]
        public void StandardLanguageIsReadIntoStylesAndKeywords()
        {
            ILanguage sql = ScintillaEditor.GetStandardLanguage("SQL");

            // Keywords of this language are drawn blue in the editor tests below.
            Assert.Equal(SciLexer.Sql, sql.Lexer);
            // keywords1 runs over continued lines and is lowercased (caseseInsensitive=true)
            Assert.True(sql.GetKeyWords()[0].Contains("select"));
            Assert.True(sql.GetKeyWords()[0].Contains("foreign"));
            Assert.True(sql.GetKeyWords()[1].Contains("count"));
            TextStyle[] styles = sql.Styles.Cast<TextStyle>().ToArray();
            Assert.Equal(Color.Blue.ToArgb(), styles.Single(s => s.Number == 5).ForeColor.ToArgb());
            // a DefStyle style takes its predefined number, whatever slot it was read from
            TextStyle editorStyle = styles.Single(s => s.PredefinedStyle == PredefinedStyle.Default);
            Assert.Equal(32, editorStyle.Number);
            Assert.Equal(10f, editorStyle.Font.Size);
        }

        [Fact]
        public void EditorColoursItsLanguageAndGoesToLine()
        {
            using(Form form = new Form())
            {
                ScintillaEditor editor = new ScintillaEditor();
                form.Controls.Add(editor);
                editor.Lexer = SciLexer.Sql;
                editor.Language = ScintillaEditor.GetStandardLanguage("SQL");
                editor.Text = "select a\r\nfrom t -- all\r\nwhere 1 = b";
                editor.GotoLine(2);
                // the window is created after the text is set, as in the dialogs
                form.Show();

                RichTextBox box = editor.Controls.OfType<RichTextBox>().Single();
                Assert.Equal(editor.Text.IndexOf("from"), editor.CaretPosition);
                Assert.Equal(Color.Blue.ToArgb(), ColourAt(box, "from"));
                // "a" first occurs as the column after select; ColourAt reads only the first
                // occurrence of a word.
                Assert.Equal(Color.Black.ToArgb(), ColourAt(box, "a"));
                Assert.Equal(Color.Green.ToArgb(), ColourAt(box, "-- all"));
                Assert.Equal(Color.Teal.ToArgb(), ColourAt(box, "1"));
            }
        }

        [Fact]
        public void TypingRaisesEventsKeepsIndentAndColours()
        {
            using(Form form = new Form())
            {
                ScintillaEditor editor = new ScintillaEditor();
                form.Controls.Add(editor);
                editor.Lexer = SciLexer.Sql;
                editor.Language = ScintillaEditor.GetStandardLanguage("SQL");
                editor.SmartIndent = true;
                form.Show();
                // This time the text is set after the window exists, unlike the test above.
                editor.Text = "  where x = 1";
                editor.CaretPosition = editor.Text.Length;
                int keys = 0;
                int changes = 0;
                editor.KeyPress += delegate { keys++; };
                editor.TextChanged += delegate { changes++; };

                RichTextBox box = editor.Controls.OfType<RichTextBox>().Single();
                // Four characters are typed. The \r arrives as \n followed by the two-space indent
                // of the line above: 4 key presses and 5 text changes.
                Type(box, "\rand");

                Assert.Equal("  where x = 1\n  and", editor.Text);
                Assert.Equal(4, keys);
                Assert.Equal(5, changes);
                Assert.Equal(Color.Blue.ToArgb(), ColourAt(box, "and"));
            }
        }

        [Fact]
        public void WrappedLineKeepsItsNumberInTheGutter()
        {
            using(Form form = new Form())
            {
                ScintillaEditor editor = new ScintillaEditor();
                editor.Dock = DockStyle.Fill;
                form.ClientSize = new Size(300, 300);
                form.Controls.Add(editor);
                // The gutter is made 3 wide so the numbers fit.
                editor.LineNumberWidth = 3;
                editor.WrapLines = true;
                editor.Text = "Dim a\n" + String.Join(" ", Enumerable.Repeat("word", 30).ToArray()) + "\nDim b";
                form.Show();

                RichTextBox box = editor.Controls.OfType<RichTextBox>().Single();
                Panel gutter = editor.Controls.OfType<Panel>().Single();
                using(Bitmap drawn = new Bitmap(gutter.Width, gutter.Height))
                {
                    gutter.DrawToBitmap(drawn, new Rectangle(Point.Empty, gutter.Size));
                    // rows 0, 1, 2 and the row of "Dim b" show 1, 2, nothing and 3
                    Assert.Equal("1", NumberAt(editor, drawn, box.GetPositionFromCharIndex(0).Y));
                    Assert.Equal("2", NumberAt(editor, drawn, box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(1)).Y));
                    Assert.Equal("", NumberAt(editor, drawn, box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(2)).Y));
                    Assert.Equal("3", NumberAt(editor, drawn, box.GetPositionFromCharIndex(editor.Text.IndexOf("Dim b")).Y));
                }
            }
        }

        // The number among "", "1" .. "4" whose drawing matches the gutter's row at y.
        private static string NumberAt(ScintillaEditor editor, Bitmap drawn, int y)
        {
            foreach(string number in new string[]{"", "1", "2", "3", "4"})
            {
                using(Bitmap expected = new Bitmap(drawn.Width, editor.Font.Height))
                using(Graphics g = Graphics.FromImage(expected))
                {
                    // The background is taken from the gutter at that row, so only the drawn
                    // digits can differ.
                    g.Clear(drawn.GetPixel(0, y));
                    // The number must be drawn exactly as the gutter draws it: right-aligned, 2
                    // pixels in from the edge, in GrayText. Otherwise no candidate matches pixel
                    // for pixel.
                    TextRenderer.DrawText(g, number, editor.Font, new Rectangle(0, 0, drawn.Width - 2, editor.Font.Height), SystemColors.GrayText, TextFormatFlags.Right);
                    bool same = true;
                    for(int x = 0; x < drawn.Width && same; x++)
                        for(int dy = 0; dy < expected.Height && same; dy++)
                            same = expected.GetPixel(x, dy).ToArgb() == drawn.GetPixel(x, y + dy).ToArgb();
                    if(same) return number;
                }
            }
            // "?" is returned when no candidate matches, and the assert then shows it.
            return "?";
        }

        private static int ColourAt(RichTextBox box, string word)
        {
            box.Select(box.Text.IndexOf(word), word.Length);
            return box.SelectionColor.ToArgb();
        }

        // Keys reach the box as WM_CHAR messages, as from the keyboard.
        private static void Type(RichTextBox box, string keys)
        {
            MethodInfo wndProc = typeof(RichTextBox).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach(char key in keys)
            {
                wndProc.Invoke(box, new object[]{Message.Create(box.Handle, 0x102, (IntPtr)key, IntPtr.Zero)});
            }
        }
    }
}
