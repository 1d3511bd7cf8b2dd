namespace ZalraTor.Properties
{
    /// <summary>
    /// Strongly typed access to the ZalraTor resources (Resources.resx). The ribbon and button
    /// images are blank placeholders.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ZalraTor.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ProgramName => ResourceManager.GetString("ProgramName", Culture);

        /// <summary>Default grid layout of the payroll receipts (Recibos de Nómina).</summary>
        internal static string Recibo => ResourceManager.GetString("Recibo", Culture);

        private static global::System.Drawing.Bitmap Placeholder(int size) => new global::System.Drawing.Bitmap(size, size);

        internal static global::System.Drawing.Bitmap _2 => Placeholder(16);
        internal static global::System.Drawing.Bitmap _3 => Placeholder(16);
        internal static global::System.Drawing.Bitmap _4 => Placeholder(16);
        internal static global::System.Drawing.Bitmap _5 => Placeholder(16);
        internal static global::System.Drawing.Bitmap _6 => Placeholder(16);
        internal static global::System.Drawing.Bitmap _22 => Placeholder(16);
        internal static global::System.Drawing.Bitmap Document_2_Edit_2 => Placeholder(16);
        internal static global::System.Drawing.Bitmap Documents_Delete => Placeholder(16);
        internal static global::System.Drawing.Bitmap Symbol_Check => Placeholder(12);
        internal static global::System.Drawing.Bitmap Symbol_Delete_12x12 => Placeholder(12);
    }
}
