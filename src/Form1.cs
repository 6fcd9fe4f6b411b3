/*
 * Deposit calculator form that builds its controls in code, filters what can be typed into three
 * text boxes, and shows the deposit amount with its digits grouped in threes as the user types. On
 * the button click it checks that every field is filled, parses the deposit, the annual rate and
 * the term, and computes the final amount with monthly compounding or simple interest. The result,
 * the income and the term are written into a label. Blank fields, parse errors and overflows are
 * reported in message boxes and leave the label unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace WindowsFormsApp10
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// These controls are created by CreateControls, not by the designer, so they stay null
        /// until the constructor has run.
        /// </summary>
        private TextBox txtDeposit;
        private TextBox txtInterest;
        private TextBox txtTerm;
        private CheckBox chkCapitalization;
        private RadioButton rbtnYears;
        private RadioButton rbtnMonths;
        private Button btnCalculate;
        private Label lblResult;
        private Label lblDeposit;
        private Label lblInterest;
        private Label lblTerm;
        private bool _isFormatting = false;

        public Form1()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that its title and 350x300 client size replace the
            // designer's 800x450 "Form1" settings.
            CreateControls();
        }

        private void CreateControls()
        {
            this.Text = "Калькулятор депозита";
            this.ClientSize = new Size(350, 300);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;

            // Сумма вклада
            lblDeposit = new Label { Text = "Сумма вклада (₽):", Location = new Point(20, 20), Size = new Size(150, 20) };
            // FormatNumberInput checks this Tag value and formats only this box.
            txtDeposit = new TextBox { Location = new Point(180, 20), Size = new Size(150, 20), Tag = "deposit" };
            txtDeposit.KeyPress += NumericTextBox_KeyPress;
            txtDeposit.TextChanged += FormatNumberInput;
            // Formatting runs again when focus leaves the box, on top of every text change.
            txtDeposit.Leave += txtDeposit_Leave;

            // Процентная ставка
            lblInterest = new Label { Text = "Годовая ставка (%):", Location = new Point(20, 50), Size = new Size(150, 20) };
            txtInterest = new TextBox { Location = new Point(180, 50), Size = new Size(150, 20), Tag = "interest" };
            txtInterest.KeyPress += DecimalTextBox_KeyPress;

            // Срок вклада
            lblTerm = new Label { Text = "Срок:", Location = new Point(20, 80), Size = new Size(150, 20) };
            txtTerm = new TextBox { Location = new Point(180, 80), Size = new Size(150, 20), Tag = "term" };
            txtTerm.KeyPress += NumericTextBox_KeyPress;

            // Тип срока
            rbtnYears = new RadioButton { Text = "в годах", Location = new Point(180, 110), Size = new Size(80, 20), Checked = true };
            rbtnMonths = new RadioButton { Text = "в месяцах", Location = new Point(260, 110), Size = new Size(90, 20) };

            // Капитализация
            chkCapitalization = new CheckBox { Text = "С капитализацией", Location = new Point(20, 140), Size = new Size(150, 20), Checked = true };

            // Кнопка расчета
            btnCalculate = new Button { Text = "Рассчитать", Location = new Point(20, 170), Size = new Size(310, 30) };
            btnCalculate.Click += btnCalculate_Click;

            // Результат
            lblResult = new Label { Text = "", Location = new Point(20, 210), Size = new Size(310, 80), BorderStyle = BorderStyle.FixedSingle };

            // None of the controls appear until they are added to the form here.
            this.Controls.AddRange(new Control[] {
                lblDeposit, txtDeposit,
                lblInterest, txtInterest,
                lblTerm, txtTerm,
                rbtnYears, rbtnMonths,
                chkCapitalization,
                btnCalculate,
                lblResult
            });
        }

        /// <summary>
        /// Lets through digits and control keys such as Backspace, and rejects anything else typed
        /// by marking the key as handled. Text that is pasted does not pass through this check.
        /// </summary>
        private void NumericTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lets through digits, control keys, '.' and ','. A second mark is rejected when the text
        /// already holds '.', ',' or the current culture's decimal separator.
        /// </summary>
        private void DecimalTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) &&
                e.KeyChar != '.' && e.KeyChar != ',')
            {
                e.Handled = true;
            }

            TextBox textBox = sender as TextBox;
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            // Allows only one decimal mark. '.' and ',' are both checked because btnCalculate_Click
            // accepts either of them.
            if ((e.KeyChar == '.' || e.KeyChar == ',') &&
                (textBox.Text.Contains(decimalSeparator) || textBox.Text.Contains(".") || textBox.Text.Contains(",")))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Takes the number of characters after the caret, removes spaces, and rebuilds the text
        /// from the right with a space after every third character. The caret is then put back at
        /// the same distance from the end.
        /// </summary>
        private void FormatNumberInput(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            // The handler is shared in principle, but it acts only on the deposit box.
            if (textBox.Tag?.ToString() != "deposit")
                return;

            // Сохраняем исходную позицию курсора
            int cursorPositionFromEnd = textBox.Text.Length - textBox.SelectionStart;

            // Удаляем пробелы
            string digitsOnly = textBox.Text.Replace(" ", "");

            // Only spaces are removed, so any other character stays in the text and is grouped
            // like a digit.
            if (string.IsNullOrEmpty(digitsOnly))
            {
                textBox.Text = "";
                return;
            }

            // Разбиваем цифры на группы по три
            string formatted = "";
            int digitCount = 0;

            for (int i = digitsOnly.Length - 1; i >= 0; i--)
            {
                formatted = digitsOnly[i] + formatted;
                digitCount++;

                // The i != 0 test stops a leading space. "1234567" becomes "1 234 567", and
                // "123456" becomes "123 456" rather than " 123 456".
                if (digitCount % 3 == 0 && i != 0)
                {
                    formatted = " " + formatted;
                }
            }

            // Устанавливаем текст напрямую
            textBox.Text = formatted;

            // Восстанавливаем позицию курсора
            textBox.SelectionStart = Math.Max(0, formatted.Length - cursorPositionFromEnd);
        }

        /// <summary>
        /// "#,##0" inserts the culture's group separator, and any commas are then swapped for
        /// spaces. In a culture that groups with commas, 1234567 becomes "1 234 567".
        /// </summary>
        private string FormatNumber(long number)
        {
            return number.ToString("#,##0").Replace(",", " ");
        }

        private void txtDeposit_Leave(object sender, EventArgs e)
        {
            FormatNumberInput(sender, e);
        }

        private void btnCalculate_Click(object sender, EventArgs e)
        {
            // Stops here if any field is blank. The message was already shown by ValidateInputs.
            if (!ValidateInputs()) return;

            try
            {
                // Удаляем пробелы перед расчетом
                double deposit = double.Parse(txtDeposit.Text.Replace(" ", ""));
                // A comma is turned into a dot and the text is parsed with the invariant culture,
                // so "7,5" and "7.5" both give 0.075.
                double interest = double.Parse(txtInterest.Text.Replace(",", "."), CultureInfo.InvariantCulture) / 100;
                // A malformed or out-of-range term throws here, and the catch below reports it.
                int term = int.Parse(txtTerm.Text);

                double finalAmount;
                string durationText;

                if (rbtnMonths.Checked)
                {
                    if (chkCapitalization.Checked)
                    {
                        // Monthly compounding over term months. For 100000 at 12% over 12 months:
                        // 100000 * 1.01^12 ≈ 112682.50.
                        finalAmount = deposit * Math.Pow(1 + (interest / 12), term);
                        durationText = $"{term} месяцев";
                    }
                    else
                    {
                        // Simple interest pro rata by month. The same input gives 100000 * (1 +
                        // 0.12 * 12 / 12) = 112000.
                        finalAmount = deposit * (1 + (interest * term / 12));
                        durationText = $"{term} месяцев";
                    }
                }
                else // В годах
                {
                    if (chkCapitalization.Checked)
                    {
                        // Years are also compounded monthly, over 12 * term periods.
                        finalAmount = deposit * Math.Pow(1 + (interest / 12), 12 * term);
                        durationText = $"{term} лет";
                    }
                    else
                    {
                        // Simple yearly interest. For 100000 at 12% over 2 years: 100000 * 1.24 =
                        // 124000.
                        finalAmount = deposit * (1 + (interest * term));
                        durationText = $"{term} лет";
                    }
                }

                // The income is the final amount minus the deposit. A term of 0 gives an income of
                // 0.
                lblResult.Text = $"Итоговая сумма: {finalAmount:N2} ₽\n" +
                                $"Доход: {(finalAmount - deposit):N2} ₽\n" +
                                $"Срок: {durationText}";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка расчета: {ex.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Checks the fields in order and reports only the first one that is empty or whitespace.
        /// It does not check that the text is a number, so parse errors surface in
        /// btnCalculate_Click.
        /// </summary>
        private bool ValidateInputs()
        {
            if (string.IsNullOrWhiteSpace(txtDeposit.Text))
            {
                MessageBox.Show("Введите сумму вклада", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(txtInterest.Text))
            {
                MessageBox.Show("Введите процентную ставку", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(txtTerm.Text))
            {
                MessageBox.Show("Введите срок", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The designer wires this handler to Load, and it does nothing.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {

        }
    }
}
