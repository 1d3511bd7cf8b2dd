using System.Collections.Generic;
using System;
using VeldeTix.DataLayer;
using VeldeTix.EntityObjects;

namespace VeldeTix.BusinessLayer
{
    public class CLS_gMaestra_BAL
    {
        #region CONSTANTS

        public const string m_BookDescription = "";
        public const string m_Version = "4.4.6.6";
        public const string m_BookName = "gMaestra";
        #endregion

        #region FIELDS

        CLS_gMaestra_DAL m_gMaestraDAL;
        /// <summary>
        /// Reads and writes the DAL held in m_gMaestraDAL. If the gMaestraDAL property is replaced
        /// later, the two can point to different objects.
        /// </summary>
        public string ConnectionString
        {
            get { return m_gMaestraDAL.ConnectionString; }
            set { m_gMaestraDAL.ConnectionString = value; }
        }

        #endregion

        #region PROPERTIES

        public CLS_gMaestra_DAL gMaestraDAL
        {
            get;
            set;
        }
        #endregion

        #region CONSTRUCTORS

        public CLS_gMaestra_BAL()
        {
            m_gMaestraDAL = new CLS_gMaestra_DAL();
            // Both the field and the property start out referring to the same DAL instance.
            gMaestraDAL = m_gMaestraDAL;
        }
        #endregion

        #region PUBLIC METHODS


        /// <summary>
        /// By default, Origen is a comma-separated list of the three sources, each quoted as the DAL requires. The call goes through the
        /// gMaestraDAL property, not the field. Errors are thrown again with only their message,
        /// which drops the original type and stack trace.
        /// </summary>
        public List<CLS_gMaestraInfo> GetEntityObjectsbyMesAño2(string Mes, int Anio, bool IncludeXML, CLS_gMaestraInfo.FieldNames FieldName, string Origen = "'Clientes','Proveedores','Recibos de Nómina'")
        {
            try
            {
                return gMaestraDAL.GetEntityObjectsbyMesAño2(Mes, Anio, IncludeXML, FieldName, Origen);
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }

        #endregion

    }
}
