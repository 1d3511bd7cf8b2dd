/*
 * Models the monitor's persisted state as one object graph that XmlSerializer reads from and
 * writes to a single file: settings, watched projects, and four request lists for waiting to
 * download, downloading, waiting to import and importing. The entries of all four lists share one
 * base type, so a request carries the same project, document number and SAT request id whichever
 * list holds it, and the two waiting lists add a priority. Nothing here moves entries between
 * lists; callers change the lists in memory and then call SaveToFile.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.MonitorSAT
{
    /// <summary>The monitor file: its settings, the projects it watches and its download and import queues.</summary>
    public class MonitorSAT
    {
        public MonitorSATConfiguracion Configuracion { get; set; } = new MonitorSATConfiguracion();
        public List<MonitorSATProyecto> Proyectos { get; set; } = new List<MonitorSATProyecto>();
        public List<MonitorSATEnEsperaDeDescarga> EnEsperaDescarga { get; set; } = new List<MonitorSATEnEsperaDeDescarga>();
        public List<MonitorSATDescargando> Descargando { get; set; } = new List<MonitorSATDescargando>();
        public List<MonitorSATEnEsperaDeImportacion> EnEsperaImportacion { get; set; } = new List<MonitorSATEnEsperaDeImportacion>();
        public List<MonitorSATImportando> Importando { get; set; } = new List<MonitorSATImportando>();

        /// <summary>Reads the file; a missing file gives an empty monitor.</summary>
        public static MonitorSAT LoadFromFile(string path)
        {
            if (!File.Exists(path)) return new MonitorSAT();
            // Only a missing file gives an empty monitor; a file that exists but holds invalid XML
            // makes Deserialize throw.
            using (var s = File.OpenRead(path)) return (MonitorSAT)new XmlSerializer(typeof(MonitorSAT)).Deserialize(s);
        }

        public void SaveToFile(string path)
        {
            // File.Create replaces any existing file, so each save writes the whole graph as a new
            // snapshot.
            using (var s = File.Create(path)) new XmlSerializer(typeof(MonitorSAT)).Serialize(s, this);
        }
    }

    public class MonitorSATConfiguracion
    {
        /// <summary>Minutes between verifications.</summary>
        public int Frecuencia { get; set; } = 1;
        /// <summary>0 means no limit.</summary>
        public int DescargasSimultaneas { get; set; }
        public int ImportacionesSimultaneas { get; set; }
        public int ImportacionesPorEmpresa { get; set; }
        /// <summary>Hours after which an accepted request with no answer expires; 0 never.</summary>
        public int HorasDeVida { get; set; }
    }

    public class MonitorSATProyecto
    {
        public int IdProyecto { get; set; }
        public string RFCEmpresa { get; set; }
    }

    public class MonitorSATDescargando
    {
        public int IdProyecto { get; set; }
        public int NumDocSolicitud { get; set; }
        public string IdSolicitudSAT { get; set; }
    }

    /// <summary>
    /// Adds nothing to its base, so an importing entry has no priority.
    /// </summary>
    public class MonitorSATImportando : MonitorSATDescargando { }

    public class MonitorSATEnEsperaDeDescarga : MonitorSATDescargando
    {
        public int Prioridad { get; set; }
    }

    /// <summary>
    /// Derives from the download-waiting type, so it inherits Prioridad as well as the three base
    /// fields.
    /// </summary>
    public class MonitorSATEnEsperaDeImportacion : MonitorSATEnEsperaDeDescarga { }
}
