using System.Collections.Generic;

namespace LORVAVEX.MINETRA.WinForms.Common
{
    /// <summary>A menu option chosen by its key; the subclass runs it in PerformOption.</summary>
    public abstract class BaseMenuOptions
    {
        protected List<string> m_ParameterList = new List<string>();

        protected BaseMenuOptions(string OptionKey)
        {
            OptionKeys = OptionKey;
        }

        public string OptionKeys { get; }

        /// <summary>The option's arguments, in the order they were given.</summary>
        public List<string> ParameterList => m_ParameterList;

        public abstract void PerformOption();
    }
}
