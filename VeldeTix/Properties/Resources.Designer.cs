namespace VeldeTix.Properties
{
    /// <summary>
    /// Strongly typed access to the VeldeTix resources (Resources.resx).
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("VeldeTix.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string ProgramName
        {
            get { return ResourceManager.GetString("ProgramName", Culture); }
        }

        public static string SP_REPORTEQUANOLIA_EMITIDOS
        {
            get { return ResourceManager.GetString("SP_REPORTEQUANOLIA_EMITIDOS", Culture); }
        }

        public static string SP_REPORTEQUANOLIA_RECIBIDOS
        {
            get { return ResourceManager.GetString("SP_REPORTEQUANOLIA_RECIBIDOS", Culture); }
        }
    }
}
