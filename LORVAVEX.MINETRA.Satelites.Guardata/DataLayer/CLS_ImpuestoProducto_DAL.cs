/*
 * Supplies a connection string read from the global configuration when one exists, and a virtual
 * BookName that subclasses such as CLS_ImpuestoProductoDAL override.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    /// <summary>Book of the taxes of each concept.</summary>
    public class CLS_ImpuestoProducto_DAL
    {
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
        public virtual string BookName { get { return "ImpuestoProducto"; } }
    }
}
