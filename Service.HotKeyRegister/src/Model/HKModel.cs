using Service.HotKeyRegister.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Key = System.Windows.Forms.Keys;

namespace Service.HotKeyRegister.Model
{
    /// <summary>
    /// One key combination: a modifier set plus a trigger key. Its text form from ToString is used
    /// for storage, conflict checks and equality.
    /// </summary>
    public class HKModel
    {
        /// <summary>
        /// Shared sentinel; ToString on it gives "", so every empty value compares equal to it.
        /// </summary>
        internal static HKModel Empty = new HKModel() { IsEmpty = true };
        public bool IsEmpty { get; private set; }

        public KeyModifiers KeyModify { get; private set; }
        public Key Key { get; private set; }
        public bool IsOccupied { get; set; }

        public bool IsHasModify
        {
            get
            {
                bool b = false;

                if ((this.KeyModify & KeyModifiers.Ctrl) == KeyModifiers.Ctrl)
                {
                    b = true;
                }
                if ((this.KeyModify & KeyModifiers.Shift) == KeyModifiers.Shift)
                {
                    b = true;
                }
                if ((this.KeyModify & KeyModifiers.Alt) == KeyModifiers.Alt)
                {
                    b = true;
                }

                return b;
            }
        }

        /// <summary>
        /// A valid shortcut needs Ctrl, Alt or Shift plus a key from the allowed ranges, or must be
        /// a bare PrintScreen. WindowsKey on its own does not count as a modifier.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                bool b = false;
                if (IsHasModify)
                {
                    // These ranges follow the numeric order of System.Windows.Forms.Keys, so for
                    // example D0..Z includes every code between those two values.
                    if ((Key >= Key.D0 && Key <= Key.Z) || (Key >= Key.NumPad0 && Key <= Key.Divide) || (Key >= Key.F1 && Key <= Key.F24) || Key == Key.Return || (Key >= Key.Left && Key <= Key.Down) || (Key >= Key.OemSemicolon && Key <= Key.OemBackslash))
                    {
                        b = true;
                    }
                }
                else if (Key == Key.PrintScreen)
                {
                    b = true;
                }

                return b;
            }
        }

        private HKModel()
        {

        }

        public static HKModel New(KeyModifiers modifiers, Key key)
        {
            return new HKModel() { KeyModify = modifiers, Key = key };
        }

        private static List<string> Numbers = new List<string>() { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

        /// <summary>
        /// Parses "Ctrl+Alt+5" style text. Null or "" gives Empty and returns true; modifier names
        /// are OR-ed together and only the last part may be the trigger key.
        /// </summary>
        public static bool TryParse(string value, out HKModel model)
        {
            model = new HKModel();

            if (string.IsNullOrEmpty(value))
            {
                model = Empty;
                return true;
            }

            var parts = value.Split(new string[] { "+" }, StringSplitOptions.None);

            if (parts.Length == 0)
            {
                return false;
            }

            bool isValide = false;

            for (int i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                // A bare digit as the last part becomes its Keys name, so "5" parses as D5, the
                // name ToString writes for that key.
                if (i == parts.Length - 1 && Numbers.Any((c) => c.Equals(part)))
                {
                    part = "D" + part;
                }
                if (Enum.TryParse(part, out KeyModifiers modifyKey))
                {
                    model.KeyModify = model.KeyModify | modifyKey;
                }
                else if (i == parts.Length - 1)
                {
                    if (model.KeyModify != KeyModifiers.None)
                    {
                        if (Enum.TryParse(part, out Key triggerKey))
                        {
                            model.Key = triggerKey;
                            isValide = true;
                        }
                    }
                    else
                    {
                        // With no modifier parsed, PrintScreen is the only trigger key accepted.
                        if (Enum.TryParse(part, out Key opKey) && opKey == Key.PrintScreen)
                        {
                            model.Key = opKey;
                            isValide = true;
                        }
                    }
                }
            }

            return isValide;
        }

        public override string ToString()
        {
            if (IsEmpty)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            if ((this.KeyModify & KeyModifiers.Ctrl) == KeyModifiers.Ctrl)
            {
                sb.Append($"{KeyModifiers.Ctrl}+");
            }

            if ((this.KeyModify & KeyModifiers.Alt) == KeyModifiers.Alt)
            {
                sb.Append($"{KeyModifiers.Alt}+");
            }

            if ((this.KeyModify & KeyModifiers.Shift) == KeyModifiers.Shift)
            {
                sb.Append($"{KeyModifiers.Shift}+");
            }

            if ((this.KeyModify & KeyModifiers.WindowsKey) == KeyModifiers.WindowsKey)
            {
                sb.Append($"{KeyModifiers.WindowsKey}+");
            }

            if (IsAvailable)
            {
                // Return is written as "Enter"; Keys.Enter has the same value, so parsing "Enter"
                // back still gives this key.
                if (Key == Key.Return)
                {
                    Key = Key.Return;
                    sb.Append($"Enter");
                }
                else
                {
                    sb.Append($"{Key}");
                }
            }
            else
            {
                // With no valid trigger key the trailing "+" is dropped, so Ctrl+Shift alone
                // becomes "Ctrl+Shift".
                if (sb.Length > 1)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Display text for the UI: empty when occupied or empty, and symbols replace key names,
        /// e.g. Ctrl+Up shows as "Ctrl+↑".
        /// </summary>
        public string ShowString()
        {
            if (IsOccupied || IsEmpty)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();

            if ((this.KeyModify & KeyModifiers.Ctrl) == KeyModifiers.Ctrl)
            {
                sb.Append($"{KeyModifiers.Ctrl}+");
            }

            if ((this.KeyModify & KeyModifiers.Alt) == KeyModifiers.Alt)
            {
                sb.Append($"{KeyModifiers.Alt}+");
            }

            if ((this.KeyModify & KeyModifiers.Shift) == KeyModifiers.Shift)
            {
                sb.Append($"{KeyModifiers.Shift}+");
            }

            if (IsAvailable)
            {
                sb.Append($"{GetShowText(Key)}");
            }
            else
            {
                if (sb.Length > 1)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
            }

            return sb.ToString();
        }

        private string GetShowText(Key key)
        {
            string show = string.Empty;
            switch (key)
            {
                case Key.Up:
                    show = "↑";
                    break;
                case Key.Down:
                    show = "↓";
                    break;
                case Key.Left:
                    show = "←";
                    break;
                case Key.Right:
                    show = "→";
                    break;
                case Key.Add:
                    show = "+";
                    break;
                case Key.Subtract:
                    show = "-";
                    break;
                case Key.Multiply:
                    show = "*";
                    break;
                case Key.Divide:
                    show = "/";
                    break;
                case Key.Decimal:
                    show = ".";
                    break;
                case Key.OemMinus:
                    show = "-";
                    break;
                case Key.Oemplus:
                    show = "+";
                    break;
                case Key.Oem4:
                    show = "[";
                    break;
                case Key.Oem6:
                    show = "]";
                    break;
                case Key.Oem5:
                    show = "\\";
                    break;
                case Key.OemSemicolon:
                    show = ";";
                    break;
                case Key.OemQuotes:
                    show = "'";
                    break;
                case Key.Oemcomma:
                    show = ",";
                    break;
                case Key.OemPeriod:
                    show = ".";
                    break;
                case Key.Oem2:
                    show = "/";
                    break;
                case Key.D0:
                    show = "0";
                    break;
                case Key.D1:
                    show = "1";
                    break;
                case Key.D2:
                    show = "2";
                    break;
                case Key.D3:
                    show = "3";
                    break;
                case Key.D4:
                    show = "4";
                    break;
                case Key.D5:
                    show = "5";
                    break;
                case Key.D6:
                    show = "6";
                    break;
                case Key.D7:
                    show = "7";
                    break;
                case Key.D8:
                    show = "8";
                    break;
                case Key.D9:
                    show = "9";
                    break;
                default:
                    show = key.ToString();
                    break;
            }

            return show;
        }

        /// <summary>
        /// Two models are equal when the hash codes of their ToString text match, so IsOccupied has
        /// no effect on equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var model = obj as HKModel;
            return model != null &&
                   this.GetHashCode() == model?.GetHashCode();
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
    }
}
