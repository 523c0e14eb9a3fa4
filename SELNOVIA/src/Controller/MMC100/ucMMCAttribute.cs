/*
 * Holds one attribute row as a name, a display value and units. Each constructor except the bool
 * one builds Value from the value's text, a space and the units. For example, a float 2.5 with
 * "mm" gives "2.5 mm". Units is also kept separately.
 */
namespace SELNOVIA.Controller.MMC100
{
    public class ucMMCAttribute
    {
        #region Local Variables
        private string _Name;
        private string _Value;
        private string _Units;
        #endregion

        #region Relays
        public string Name { get { return _Name; } set { _Name = value; } }
        public string Value { get { return _Value; } set { _Value = value; } }
        public string Units { get { return _Units; } set { _Units = value; } }
        #endregion

        #region Constructors/Destructors
        public ucMMCAttribute(string name, string val, string units)
        {
            _Name = name;
            _Value = val + " " + units;
            _Units = units;
        }
        /// <summary>
        /// The bool overload stores only "True" or "False" and leaves the units out of Value.
        /// </summary>
        public ucMMCAttribute(string name, bool val, string units)
        {
            _Name = name;
            _Units = units;
            if (val) _Value = "True";
            else _Value = "False";
        }
        /// <summary>
        /// The float, double and int overloads use ToString with the current culture, so the
        /// decimal separator follows the system settings.
        /// </summary>
        public ucMMCAttribute(string name, float val, string units)
        {
            _Name = name;
            _Value = val.ToString() + " " + units;
            _Units = units;
        }
        public ucMMCAttribute(string name, double val, string units)
        {
            _Name = name;
            _Value = val.ToString() + " " + units;
            _Units = units;
        }
        public ucMMCAttribute(string name, int val, string units)
        {
            _Name = name;
            _Value = val.ToString() + " " + units;
            _Units = units;
        }
        #endregion
    }
}
