namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties
{
    /// <summary>Application settings of the Core (section of the program's .config file); the list files and URLs of the SAT's article 69 lists are set there.</summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("9000")]
        public int ServerZeroPort => (int)this["ServerZeroPort"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("127.0.0.1")]
        public string ServerZeroHostName => (string)this["ServerZeroHostName"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("Temp")]
        public string TempPath => (string)this["TempPath"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string EmailArticulo69 => (string)this["EmailArticulo69"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Listado69 => (string)this["Listado69"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Listado69B => (string)this["Listado69B"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Cancelados => (string)this["Cancelados"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CondonadosMultas => (string)this["CondonadosMultas"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CondonadosConcursoMercantil => (string)this["CondonadosConcursoMercantil"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CondonadosRecargos => (string)this["CondonadosRecargos"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CondonadosDecreto => (string)this["CondonadosDecreto"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string RetornoInversiones => (string)this["RetornoInversiones"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Exigibles => (string)this["Exigibles"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Firmes => (string)this["Firmes"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string NoLocalizados => (string)this["NoLocalizados"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Sentencias => (string)this["Sentencias"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Eliminados => (string)this["Eliminados"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Definitivos => (string)this["Definitivos"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Desvirtuados => (string)this["Desvirtuados"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string Presuntos => (string)this["Presuntos"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string SentenciasFavorables => (string)this["SentenciasFavorables"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string URLCatalogo69 => (string)this["URLCatalogo69"];
        [global::System.Configuration.ApplicationScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string URLCatalogo69B => (string)this["URLCatalogo69B"];
    }
}
