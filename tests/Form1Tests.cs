/*
 * Exercises a live Form1 through its own controls and checks the text it shows. xUnit builds a new
 * instance for each test, so every test gets its own shown form, which is disposed afterwards.
 * Helpers find text boxes by Tag, buttons, radio buttons and the check box by caption, and the
 * result label by its single-line border. They then fill the fields and click Calculate. Any
 * window a click opens is caught by a timer and closed from inside its modal loop. Key filtering
 * is tested by raising KeyPress directly and reading Handled.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WindowsFormsApp10.Tests
{
    // Drives the real Form1 through its controls, as a user would.
    public class Form1Tests : IDisposable
    {
        private readonly Form1 form = new Form1();

        public Form1Tests()
        {
            // The form must be shown because Button.PerformClick does nothing while its button
            // cannot be selected, and a hidden button cannot.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Single throws if no text box or more than one carries the tag, so a renamed tag fails
        /// loudly.
        /// </summary>
        private TextBox Box(string tag) => form.Controls.OfType<TextBox>().Single(b => (string)b.Tag == tag);

        private T Control<T>(string text) where T : Control => form.Controls.OfType<T>().Single(c => c.Text == text);

        /// <summary>
        /// This relies on exactly one label having a FixedSingle border.
        /// </summary>
        private Label Result => form.Controls.OfType<Label>().Single(l => l.BorderStyle == BorderStyle.FixedSingle);

        private static string Expected(double finalAmount, double income, string duration) =>
            $"Итоговая сумма: {finalAmount:N2} ₽\nДоход: {income:N2} ₽\nСрок: {duration}";

        /// <summary>
        /// The unit radio button and the capitalization box are set before the click, so a previous
        /// call's choices never carry over.
        /// </summary>
        private void Calculate(string deposit, string interest, string term, bool months = false, bool capitalization = true)
        {
            Box("deposit").Text = deposit;
            Box("interest").Text = interest;
            Box("term").Text = term;
            Control<RadioButton>(months ? "в месяцах" : "в годах").Checked = true;
            Control<CheckBox>("С капитализацией").Checked = capitalization;
            Control<Button>("Рассчитать").PerformClick();
        }

        // Runs the action and closes the next window it opens from a timer, which ticks inside
        // that window's modal loop. Returns the window's caption and the strings it holds, or
        // null when no window was shown.
        private string[] ClosingTheWindowOf(Action action)
        {
            string[] window = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // This skips the fixture's own form, so only a newly opened window matches. Until
                // one appears, each tick returns and the timer ticks again.
                Form shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                if (shown == null) return;
                timer.Stop();
                // The returned strings are the instance non-public string fields declared on the
                // window's own type, plus its caption.
                window = shown.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Select(f => f.GetValue(shown)).OfType<string>().Concat(new[] { shown.Text }).ToArray();
                shown.Close();
            };
            timer.Start();
            action();
            // If the action opened nothing, the timer never found a window, so null is returned.
            timer.Dispose();
            return window;
        }

        private string[] ClickExpectingBox() => ClosingTheWindowOf(Control<Button>("Рассчитать").PerformClick);

        private static bool Dropped(TextBox box, char key)
        {
            var e = new KeyPressEventArgs(key);
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { e });
            return e.Handled;
        }

        [Fact]
        public void ProgramOpensTheMainWindow()
        {
            // Invoking the entry point blocks in Application.Run with a second Form1. The timer
            // finds that form and closes it, which ends Run.
            string[] main = ClosingTheWindowOf(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null));
            Assert.Contains("Калькулятор депозита", main);
        }

        [Theory]
        [InlineData(false, true, 112682.50, "1 лет")]
        [InlineData(false, false, 112000.00, "1 лет")]
        [InlineData(true, true, 106152.02, "6 месяцев")]
        [InlineData(true, false, 106000.00, "6 месяцев")]
        public void CalculatesFinalSumIncomeAndTerm(bool months, bool capitalization, double finalAmount, string duration)
        {
            // With capitalization, 100000 at 12% for 1 year is expected to be 112682.50, which
            // equals 100000 × 1.01^12. For 6 months the expected 106152.02 equals 100000 × 1.01^6.
            // Without capitalization the results are 112000 and 106000.
            Calculate("100000", "12", months ? "6" : "1", months, capitalization);
            Assert.Equal(Expected(finalAmount, finalAmount - 100000, duration), Result.Text);
        }

        [Fact]
        public void RateTakesEitherDecimalMark()
        {
            Calculate("100000", "12,5", "1", capitalization: false);
            Assert.Equal(Expected(112500, 12500, "1 лет"), Result.Text);
            Calculate("100000", "12.5", "1", capitalization: false);
            Assert.Equal(Expected(112500, 12500, "1 лет"), Result.Text);
        }

        [Fact]
        public void DepositIsGroupedIntoThreesAndStillCalculates()
        {
            Box("deposit").Text = "123456";
            // Setting Text alone regroups the digits; no click is needed.
            Assert.Equal("123 456", Box("deposit").Text);

            Calculate("1234567", "10", "1", capitalization: false);
            Assert.Equal("1 234 567", Box("deposit").Text);
            // 1 234 567 at 10% simple for one year gives 123456.70 of income and 1358023.70 in
            // total.
            Assert.Equal(Expected(1358023.70, 123456.70, "1 лет"), Result.Text);
        }

        [Fact]
        public void DepositAndTermTakeDigitsOnly()
        {
            foreach (var box in new[] { Box("deposit"), Box("term") })
            {
                Assert.True(Dropped(box, 'a'));
                Assert.True(Dropped(box, '-'));
                Assert.False(Dropped(box, '7'));
                Assert.False(Dropped(box, '\b'));
            }
        }

        [Fact]
        public void RateTakesDigitsAndOneDecimalMark()
        {
            TextBox rate = Box("interest");
            rate.Text = "12";
            Assert.True(Dropped(rate, 'a'));
            Assert.False(Dropped(rate, '5'));
            Assert.False(Dropped(rate, '.'));
            Assert.False(Dropped(rate, ','));
            Assert.False(Dropped(rate, '\b'));

            rate.Text = "12.5";
            // A second decimal mark is refused whichever mark came first.
            Assert.True(Dropped(rate, ','));
            rate.Text = "12,5";
            Assert.True(Dropped(rate, '.'));
        }

        [Theory]
        [InlineData("", "12", "1", "Введите сумму вклада")]
        [InlineData("100000", "", "1", "Введите процентную ставку")]
        [InlineData("100000", "12", " ", "Введите срок")]
        public void EmptyFieldShowsAWarningAndNoResult(string deposit, string interest, string term, string warning)
        {
            Box("deposit").Text = deposit;
            Box("interest").Text = interest;
            // A term holding only a space counts as empty.
            Box("term").Text = term;
            Assert.Contains(warning, ClickExpectingBox());
            Assert.Equal("", Result.Text);
        }

        [Fact]
        public void TermOutOfRangeShowsAnErrorAndTheFormRuns()
        {
            Calculate("100000", "12", "1");
            string before = Result.Text;

            // This value is larger than int.MaxValue.
            Box("term").Text = "99999999999";
            string[] box = ClickExpectingBox();

            Assert.Contains(box, s => s.StartsWith("Ошибка расчета: "));
            Assert.Equal(before, Result.Text);
            Assert.True(form.Visible);
            Calculate("100000", "12", "1");
            // A later valid calculation still works and gives the same result as before.
            Assert.Equal(before, Result.Text);
        }
    }
}
