/*
 * Builds empty, typed in-memory table schemas for an import process to fill. The table methods
 * here each create a new DataTable with a fixed name and a fixed, ordered list of typed columns,
 * and the two Structure methods gather such tables into a fresh DataSet. Nothing is cached or
 * shared between calls, so every call returns independent objects that can be filled and thrown
 * away without affecting other callers. The tables built here declare no primary keys, constraints
 * or relations, so columns such as CVE_ENC, NUM_DOC or UUIDMaestra link tables only by matching
 * name. Each method turns any failure into a plain Exception whose message starts with a fixed
 * prefix.
 */
#region

using System;
using System.Data;

#endregion

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_SchemaTables
    {
        /// <summary>
        /// Builds the main import DataSet by calling 29 table factories in a fixed order. Tables[i]
        /// follows that order: for example, Tables[0] is gMaestra, Tables[21] is ACuentaTerceros,
        /// Tables[22] is TipoRelacionCFDI and Tables[23] is UUIDRelacionadoCFDI. Code that reaches
        /// a table by index depends on this order, so insert new tables at the end or look tables
        /// up by name. Every table name must be unique within the set, because DataSet.Tables.Add
        /// throws DuplicateNameException on a repeated name.
        /// </summary>
        public static DataSet StructureGenericDataset()
        {
            // If any factory or Add call throws, the remaining tables are skipped and the partly
            // built DataSet is discarded. The caller never receives a half-filled set.
            try
            {
                // A DataSet created without a name gets the default name NewDataSet. That name
                // becomes the root element if the set is later written out as XML.
                var OCLS_Dataset = new DataSet();
                // The master table goes in first, which puts it at index 0. The other tables in
                // this set all come after it.
                OCLS_Dataset.Tables.Add(gMaestra());
                OCLS_Dataset.Tables.Add(gComprobanteENC());
                OCLS_Dataset.Tables.Add(gComprobanteDET());
                OCLS_Dataset.Tables.Add(ImpuestosTraslados());
                OCLS_Dataset.Tables.Add(ImpuestosRetenciones());
                OCLS_Dataset.Tables.Add(ComplementosPagosPago());
                OCLS_Dataset.Tables.Add(ComplementosPagosPagoTotales());
                OCLS_Dataset.Tables.Add(ComplementosPagosDoctoRelacionado());
                OCLS_Dataset.Tables.Add(ComplementosPagosImpuestos());
                OCLS_Dataset.Tables.Add(ComplementosPagosTraslado());
                OCLS_Dataset.Tables.Add(ComplementosPagosRetencion());
                OCLS_Dataset.Tables.Add(gBitacora());
                OCLS_Dataset.Tables.Add(gRecibos());
                OCLS_Dataset.Tables.Add(ComercioExterior());
                OCLS_Dataset.Tables.Add(ComercioExteriorMercancia());
                OCLS_Dataset.Tables.Add(MercanciaDescripcionEspecifica());
                OCLS_Dataset.Tables.Add(ImpuestoProducto());
                OCLS_Dataset.Tables.Add(AddendaNumOrden());
                OCLS_Dataset.Tables.Add(EstadoDeCuentaCombustible());
                OCLS_Dataset.Tables.Add(ValesDeDespensaENC());
                OCLS_Dataset.Tables.Add(ValesDeDespensaDET());
                // Each factory returns a new DataTable that belongs to no DataSet yet. Adding a
                // table that already belongs to another DataSet would throw ArgumentException.
                OCLS_Dataset.Tables.Add(ACuentaTerceros());
                OCLS_Dataset.Tables.Add(TipoRelacionCFDI());
                OCLS_Dataset.Tables.Add(UUIDRelacionadoCFDI());
                OCLS_Dataset.Tables.Add(FailImport());
                OCLS_Dataset.Tables.Add(ResumenImport());
                OCLS_Dataset.Tables.Add(ImpuestoLocales());
                OCLS_Dataset.Tables.Add(ImpuestoTrasladosLocales());
                OCLS_Dataset.Tables.Add(ImpuestoRetencionesLocales());

                // The returned set has its full structure but no rows. Filling the tables is left
                // to the caller.
                return OCLS_Dataset;
            }
            catch (Exception ex)
            {
                // Only this prefix and the inner message reach the caller. The original exception
                // type and stack trace are not attached, so a search of the logs has to use the
                // literal text InicializateDataSet33.
                throw new Exception("InicializateDataSet33: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds a second, separate DataSet of seven tables: a books master followed by client,
        /// supplier, employee, product and two product link tables. Its order is fixed the same
        /// way, so Tables[0] is the books master and Tables[6] is the product and employee link
        /// table. It shares no table objects with the main import set, so a caller that needs both
        /// gets two separate DataSets.
        /// </summary>
        public static DataSet StructureAditionalsDataset()
        {
            try
            {
                var OCLS_Dataset = new DataSet();
                OCLS_Dataset.Tables.Add(AditionalBooksMaster());
                OCLS_Dataset.Tables.Add(eClient());
                OCLS_Dataset.Tables.Add(eSupplier());
                OCLS_Dataset.Tables.Add(eEmployee());
                OCLS_Dataset.Tables.Add(eProduct());
                OCLS_Dataset.Tables.Add(eProductSupplier());
                OCLS_Dataset.Tables.Add(eProductEmployee());

                return OCLS_Dataset;
            }
            catch (Exception ex)
            {
                // Failures reach the caller with the StructureAditionalsDataset prefix and the
                // inner message only.
                throw new Exception("StructureAditionalsDataset: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds the ACuentaTerceros table with 16 columns. The first 11 (CVE_ENC through
        /// CONT_ENC) are the same block, in the same order and with the same types, that
        /// TipoRelacionCFDI, UUIDRelacionadoCFDI and gMaestra also begin with. Code that copies or
        /// reads that block by ordinal works across all four tables. The last five columns are
        /// specific to this table, starting with gMaestraID at ordinal 11.
        /// </summary>
        public static DataTable ACuentaTerceros()
        {
            try
            {
                // The table name is the key used to look the table up in a DataSet (for example
                // ds.Tables["ACuentaTerceros"]). Renaming it breaks name lookups and may clash
                // with another table's name.
                var dgMaestraTable = new DataTable("ACuentaTerceros");
                // No column sets AllowDBNull, Unique or a default value, so each column keeps the
                // ADO.NET defaults. A new row therefore holds DBNull in every field until it is
                // assigned, and duplicate values are accepted.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CVE_ENC",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CVE_BLOQ",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "NUM_DOC",
                    DataType = typeof(decimal)
                });

                // Values are converted to DateTime when a row field is set. A value that cannot be
                // converted throws at that moment, not here.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FHA_ALTA",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FHA_CAMBIO",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "USUARIO",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ULTIMOUSR",
                    DataType = typeof(string)
                });

                // Unlike the flag-like numeric columns in gMaestra, this column is a true bool.
                // Readers can cast it directly once they have checked for DBNull.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ACTUALIZADO",
                    DataType = typeof(bool)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "NUMDOCPADRE",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "BLQPADRE",
                    DataType = typeof(decimal)
                });

                // CONT_ENC sits at ordinal 10 in every table built here and is the only int column
                // in the shared block. A value outside the Int32 range, such as 3000000000, fails
                // when it is assigned.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CONT_ENC",
                    DataType = typeof(int)
                });

                // This identifier is double, while the shared key columns are decimal. A decimal
                // with more than about 15 to 17 significant digits loses precision when converted
                // into it.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "gMaestraID",
                    DataType = typeof(double)
                });

                // No MaxLength is set on any string column (the default is -1), so text of any
                // length is accepted. Any length limit has to be enforced elsewhere.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "NombreACuentaTerceros",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "RfcACuentaTerceros",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "RegimenFiscalACuentaTerceros",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "DomicilioFiscalACuentaTerceros",
                    DataType = typeof(string)
                });

                // The table is returned empty and detached. The caller or a Structure method
                // decides which DataSet owns it.
                return dgMaestraTable;
            }
            catch (Exception ex)
            {
                // The prefix names this class and method, followed by the inner message only.
                throw new Exception("CLS_SchemaTables.ACuentaTerceros: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds the TipoRelacionCFDI table with 14 columns: the shared 11-column block, then
        /// Tipo, UUIDMaestra and IdOperacion at ordinals 11 to 13. Its last two columns also
        /// appear, with the same types, in UUIDRelacionadoCFDI, where they sit at ordinals 13 and
        /// 14.
        /// </summary>
        public static DataTable TipoRelacionCFDI()
        {
            try
            {
                var dgMaestraTable = new DataTable("TipoRelacionCFDI");
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CVE_ENC",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CVE_BLOQ",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "NUM_DOC",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FHA_ALTA",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FHA_CAMBIO",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "USUARIO",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ULTIMOUSR",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ACTUALIZADO",
                    DataType = typeof(bool)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "NUMDOCPADRE",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "BLQPADRE",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CONT_ENC",
                    DataType = typeof(int)
                });

                // Tipo is free text with no length or value restriction.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Tipo",
                    DataType = typeof(string)
                });

                // UUIDMaestra is stored as text, not as Guid, so any string is accepted and
                // matching against other tables is an ordinal string comparison done by the
                // caller.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "UUIDMaestra",
                    DataType = typeof(string)
                });

                // IdOperacion is decimal here and also in UUIDRelacionadoCFDI, so values can be
                // compared between the two tables without conversion.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "IdOperacion",
                    DataType = typeof(decimal)
                });

                // The table is returned empty, like the other factories.
                return dgMaestraTable;
            }
            catch (Exception ex)
            {
                // The prefix names this method, followed by the inner message only.
                throw new Exception("CLS_SchemaTables.TipoRelacionCFDI: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds the UUIDRelacionadoCFDI table with 16 columns: the shared block, then IdTipo,
        /// TipoRelacion, UUIDMaestra, IdOperacion and UUIDRelacionado at ordinals 11 to 15. Each
        /// row can carry both a master UUID and a related UUID, alongside a numeric IdTipo and a
        /// text TipoRelacion.
        /// </summary>
        public static DataTable UUIDRelacionadoCFDI()
        {
            try
            {
                var dgMaestraTable = new DataTable("UUIDRelacionadoCFDI");
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CVE_ENC",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CVE_BLOQ",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "NUM_DOC",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FHA_ALTA",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FHA_CAMBIO",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "USUARIO",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ULTIMOUSR",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ACTUALIZADO",
                    DataType = typeof(bool)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "NUMDOCPADRE",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "BLQPADRE",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CONT_ENC",
                    DataType = typeof(int)
                });

                // IdTipo is decimal, while TipoRelacionCFDI describes its type only through the
                // text column Tipo. A numeric link between the two tables is not expressed in this
                // schema.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "IdTipo",
                    DataType = typeof(decimal)
                });

                // TipoRelacion holds text, separate from the numeric IdTipo.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "TipoRelacion",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "UUIDMaestra",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "IdOperacion",
                    DataType = typeof(decimal)
                });

                // UUIDRelacionado is the last column, at ordinal 15. Like UUIDMaestra, it is plain
                // text.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "UUIDRelacionado",
                    DataType = typeof(string)
                });

                // The table is returned without rows.
                return dgMaestraTable;
            }
            catch (Exception ex)
            {
                // The prefix names this method, followed by the inner message only.
                throw new Exception("CLS_SchemaTables.UUIDRelacionadoCFDI: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds the master table gMaestra, 61 columns wide. The order is the shared 11-column
        /// block, 29 string columns from TipoComprobante to Observaciones5, six DateTime columns,
        /// one bool and 14 double columns ending with MontoPago. Ordinal positions follow this
        /// order, so TipoComprobante is ordinal 11 and MontoPago is ordinal 60.
        /// </summary>
        public static DataTable gMaestra()
        {
            try
            {
                var dgMaestraTable = new DataTable("gMaestra");
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CVE_ENC",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CVE_BLOQ",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "NUM_DOC",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FHA_ALTA",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FHA_CAMBIO",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "USUARIO",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ULTIMOUSR",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ACTUALIZADO",
                    DataType = typeof(bool)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "NUMDOCPADRE",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "BLQPADRE",
                    DataType = typeof(decimal)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CONT_ENC",
                    DataType = typeof(int)
                });

                // TipoComprobante opens the string section at ordinal 11.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "TipoComprobante",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Folio",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Origen",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "RazonSocialEmisor",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "RazonSocialReceptor",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "RFCEmisor",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "RFCReceptor",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Serie",
                    DataType = typeof(string)
                });

                // UUID is stored as a string, the same as the UUIDMaestra columns in the relation
                // tables, so joins between them compare text.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "UUID",
                    DataType = typeof(string)
                });

                // The whole XML text of a document fits here, because no MaxLength is set. Large
                // documents make each row correspondingly large in memory.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Xml",
                    DataType = typeof(string)
                });

                // The month is text, while Anio further down is a double. Filtering by period
                // therefore mixes a string comparison and a numeric comparison.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Mes",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Moneda",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Informacion",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ClaveNomina",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "TipoNomina",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "PeriodicidadPago",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "AcuseCancelado",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Version",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FormaDePago",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "MetodoDePago",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Estatus",
                    DataType = typeof(string)
                });

                // FechaIni and FechaActualizacion are strings, so their text is kept exactly as
                // assigned and is never parsed. Sorting them compares characters, not dates.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FechaIni",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FechaActualizacion",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "LugarExpedicion",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Observaciones1",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Observaciones2",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Observaciones3",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Observaciones4",
                    DataType = typeof(string)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Observaciones5",
                    DataType = typeof(string)
                });

                // The dates from FechaTimbrado to FechaCambioEstatus are true DateTime columns.
                // Each value is converted when it is assigned and stays DBNull until it is set.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FechaTimbrado",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FechaPago",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FechaGeneracionPoliza",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FechaFacturacion",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FechaCancelacion",
                    DataType = typeof(DateTime)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "FechaCambioEstatus",
                    DataType = typeof(DateTime)
                });

                // PolizaGenerada is the only bool column after the shared block.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "PolizaGenerada",
                    DataType = typeof(bool)
                });

                // From here to the end, every numeric column is double, including identifiers such
                // as AgrupacionId and IdPDF. Identifiers beyond 2^53 (9007199254740992) cannot all
                // be represented exactly.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "AgrupacionId",
                    DataType = typeof(double)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "IdPDF",
                    DataType = typeof(double)
                });

                // Amounts such as Iva, Subtotal and Total are binary floating point. Sums over
                // many rows can carry rounding, for example 0.1 + 0.2 gives 0.30000000000000004,
                // so round before comparing them with decimal figures.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Iva",
                    DataType = typeof(double)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Subtotal",
                    DataType = typeof(double)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Total",
                    DataType = typeof(double)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Anio",
                    DataType = typeof(double)
                });

                // Cancelado and IsValid store numbers, not bool. Readers must compare them
                // numerically, for example against 1.0, instead of casting to bool.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Cancelado",
                    DataType = typeof(double)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "TipoCambio",
                    DataType = typeof(double)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "IsValid",
                    DataType = typeof(double)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "CanceladoContabilizado",
                    DataType = typeof(double)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "Descuento",
                    DataType = typeof(double)
                });

                // ISHPorcentaje and ISHImporte sit side by side as doubles. Any relation between
                // the rate and the amount is left to the code that fills them.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ISHPorcentaje",
                    DataType = typeof(double)
                });

                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "ISHImporte",
                    DataType = typeof(double)
                });

                // MontoPago is the last column, at ordinal 60.
                dgMaestraTable.Columns.Add(new DataColumn
                {
                    ColumnName = "MontoPago",
                    DataType = typeof(double)
                });

                // The 61-column table is returned empty.
                return dgMaestraTable;
            }
            catch (Exception ex)
            {
                // The prefix names this method, followed by the inner message only.
                throw new Exception("CLS_SchemaTables.gMaestra: " + ex.Message);
            }
        }
    }
}
