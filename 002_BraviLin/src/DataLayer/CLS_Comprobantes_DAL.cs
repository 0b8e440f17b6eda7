/*
 * Reads invoice data from the SAT master table gMaestraSAT and from the header tables of the
 * payment-complement books. The constructor resolves those header names through CLS_MAESTRA. Each
 * query re-reads GLOBAL.CONFIG.SystemConnectionString when it runs, so it follows a project switch
 * made after construction. Single-value lookups use SQL parameters through
 * ExecuteParameterizedDatatable, while date-range queries embed the dates in an EXEC('...')
 * statement run by SqlHelper.ExecuteDatatable.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

using NASA.CONSOFT.CoreFoundation.eBOOK.DataLayer;
using System.Collections.Generic;
using System.Text;

namespace BraviLin.DataLayer
{
    //Clase de conexiones
    class CLS_Comprobantes_DAL
    {
        /// <summary>
        /// These book names are resolved to header table names at construction and again in
        /// GetAssociatedXml.
        /// </summary>
        private string BookNameComPagosPago = "ComplementosPagosPagoSAT";
        private string BookNameComPagosDoc = "ComplementosPagosDoctoRelacionadoSAT";

        /// <summary>
        /// Stays null if the connection string was blank at construction. GetCanceledInvoices,
        /// GetAssociatedXml and GetXmlDiference then throw when they call it.
        /// </summary>
        public CLS_MAESTRA MaestraDAL;

        public string ConnectionString { get; set; }

        //Encabezados
        private string HeaderGMaestra;
        private string HeaderComPagosDoc;
        private string HeaderComPagosPago;

        public const string BookName = "gMaestra";

        public CLS_Comprobantes_DAL()
        {
            GetMaestraDAL();
        }

        //Obtiene las referencias de los objetos DAL
        public void GetMaestraDAL()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
                {
                    this.ConnectionString = NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;

                    this.MaestraDAL = new CLS_MAESTRA();
                    this.HeaderGMaestra = MaestraDAL.GetHeaderTableName(CLS_Comprobantes_DAL.BookName);
                    this.HeaderComPagosPago = MaestraDAL.GetHeaderTableName(BookNameComPagosPago);
                    this.HeaderComPagosDoc = MaestraDAL.GetHeaderTableName(BookNameComPagosDoc);
                }
                
            }
            catch (Exception ex)
            {
                throw new Exception("GetMaestraDAL: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns rows of type pago that are marked canceled, were invoiced from the fixed start
        /// up to date, and had their status changed on date itself. DATEADD(DD,0,DATEDIFF(DD,0,x))
        /// drops the time of day, so comparisons are by calendar day.
        /// </summary>
        public DataTable GetCanceledInvoices(DateTime date)
        {
            try
            {
                
                var headerMaestra = MaestraDAL.GetHeaderTableName("gmaestra");
                StringBuilder cmdqry = new StringBuilder();
                // The statement is a string literal passed to EXEC, so each inner quote is
                // doubled: ''pago'' reaches the query as 'pago'.
                cmdqry.Append("EXEC('select num_doc, SUBSTRING(uuidsat,1,36) as ''UUID'', xmlsat as ''XML'',CanceladoSAT as ''CANCELED'', isvalidSat as ''VALID'', CASE WHEN ISNULL(CANCELADOSAT,0) = 0 THEN ''VIGENTE'' else ''CANCELADO'' end AS ''ESTATUS'' from gmaestrasat where ");
                cmdqry.Append(" tipocomprobantesat = ''pago'' and canceladosat = 1  AND DATEADD(DD,0,DATEDIFF(DD,0,FechaFacturacionSAT)) BETWEEN DATEADD(DD,0,DATEDIFF(DD,0,''2018-01-01'')) AND DATEADD(DD,0,DATEDIFF(DD,0,''" + date.ToString("yyyy/MM/dd") + "'')) and CAST(FechaCambioEstatusSAT AS date) = CAST(''" + date.ToString("yyyy/MM/dd") + "'' AS date)')");

                
                return NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(cmdqry.ToString(), NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("GetCanceledInvoices: " + ex.Message);
            }
        }

        //Obtiene informcacion de XML asociado a complemento de pago
        public DataTable GetAssociatedXml(string Num_doc)
        {
            try
            {
                var headerPagosSAT = MaestraDAL.GetHeaderTableName(BookNameComPagosPago);
                var headerDoctosSAT = MaestraDAL.GetHeaderTableName(BookNameComPagosDoc);
                

                StringBuilder cmdqry = new StringBuilder();
                cmdqry.AppendLine("select pd.IdDocumentoSAT from gMaestraSAT m ");
                cmdqry.AppendLine("left join " + headerPagosSAT + " p on  p.OperacionIdSAT  = m.NUM_DOC");
                cmdqry.AppendLine("left join " + headerDoctosSAT + " pd on  pd.OperacionIdSAT = p.NUM_DOC");
                cmdqry.AppendLine("where m.NUM_DOC = @NumDoc");
                
                return ExecuteParameterizedDatatable(cmdqry.ToString(), new SqlParameter("@NumDoc", (object)Num_doc ?? DBNull.Value));
            }
            catch (Exception ex)
            {
                throw new Exception("GetAssociatedXml: " + ex.Message);
            }
        }

        public DataTable GetAssociatedXmlStatus(string UUID)
        {
            try
            {
                
                // A null UUID is sent as an empty string. Any non-zero CANCELADOSAT reads
                // CANCELADO, and null counts as 0.
                return ExecuteParameterizedDatatable("select UUIDSAT,CASE WHEN ISNULL(CANCELADOSAT,0) = 0 THEN 'VIGENTE' else 'CANCELADO' end AS 'ESTATUS' from  gMaestraSAT where UUIDSAT = @UUID", new SqlParameter("@UUID", UUID ?? string.Empty));
            }
            catch (Exception ex)
            {
                throw new Exception("GetAssociatedXmlStatus: " + ex.Message);
            }
        }

        /// <summary>
        /// Lists SAT rows invoiced in the range whose UUID is absent from the gMaestra header table
        /// over the same range. Only rows with a positive Num_doc, a 36-character UUID and
        /// non-empty XML are kept. Both ends of the range are inclusive whole days.
        /// </summary>
        public DataTable GetXmlDiference(DateTime FechaInicial, DateTime FechaFinal, string RFC)
        {
            var headerMaestra = MaestraDAL.GetHeaderTableName(BookName);
            StringBuilder cmdqry = new StringBuilder();
            cmdqry.AppendLine("EXEC('select Num_doc,UUIDSAT,CASE WHEN ISNULL(CANCELADOSAT,0) = 0 THEN ''Vigente'' else ''Cancelado''end AS ''ESTATUS'' ");
            cmdqry.AppendLine("from gmaestraSAT where UUIDSAT not in (select distinct UUID from " + headerMaestra + " where DATEADD(DD,0,DATEDIFF(DD,0,FechaFacturacion)) BETWEEN DATEADD(DD,0,DATEDIFF(DD,0,''" + FechaInicial.ToString("yyyy-MM-dd")+ "'')) AND DATEADD(DD,0,DATEDIFF(DD,0,''" + FechaFinal.ToString("yyyy-MM-dd") + "''))  )");
            cmdqry.AppendLine("and gmaestraSAT.Num_doc > 0 and len(UUIDSAT)=36 and ISNULL(XMLSAT, '''')  <> ''''");
            cmdqry.AppendLine("AND DATEADD(DD,0,DATEDIFF(DD,0,FechaFacturacionSAT)) BETWEEN DATEADD(DD,0,DATEDIFF(DD,0,''" + FechaInicial.ToString("yyyy-MM-dd") + "'')) AND DATEADD(DD,0,DATEDIFF(DD,0,''" + FechaFinal.ToString("yyyy-MM-dd") + "''))');");

            
            return NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(cmdqry.ToString(), NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);
        }

        public DataTable GetXml(string Num_doc,string RFC)
        {
            return ExecuteParameterizedDatatable("SELECT XmlSAT,UUIDSAT,TipoComprobanteSAT as 'TipoDocumento', origenSAT as 'ORIGEN' from GMAESTRASAT where num_doc = @NumDoc", new SqlParameter("@NumDoc", (object)Num_doc ?? DBNull.Value));
        }

        /// <summary>
        /// Returns canceled rows with non-empty XML, invoiced in the range, whose status changed on
        /// the machine's current date.
        /// </summary>
        public DataTable GetAllCanceledXml(string RFC, DateTime FechaIni, DateTime FechaFin)
        {
            var fechahoy = DateTime.Now.ToString("yyyy/MM/dd");
            StringBuilder cmdqry = new StringBuilder();
            cmdqry.AppendLine("EXEC('select  num_doc, uuidSAT as ''UUID'', CASE WHEN ISNULL(CANCELADOSAT,0) = 0 THEN ''VIGENTE'' else ''CANCELADO'' end AS ''ESTATUS'',tipoComprobanteSAT as ''TipoDocumento'', xmlsat as ''XML'', origenSAT as ''ORIGEN''");
            cmdqry.AppendLine("from gmaestrasat where canceladosat = 1  AND DATEADD(DD, 0, DATEDIFF(DD, 0, FechaFacturacionSAT))  BETWEEN DATEADD(DD, 0, DATEDIFF(DD, 0, ''" + FechaIni.ToString("yyyy-MM-dd") + "'')) AND DATEADD(DD, 0, DATEDIFF(DD, 0, ''" + FechaFin.ToString("yyyy-MM-dd") + "''))");
            cmdqry.AppendLine("AND  CAST(FechaCambioEstatusSAT AS date) = CAST(''" + fechahoy + "'' AS date)  and ISNULL(XMLSAT, '''')  <> ''''')");

            
            return NASA.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(cmdqry.ToString(), NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);
        }

        /// <summary>
        /// Opens a fresh connection per call. Fill opens and closes it, and the using blocks
        /// dispose everything even if Fill throws.
        /// </summary>
        private DataTable ExecuteParameterizedDatatable(string query, params SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(NASA.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
            using (SqlCommand command = new SqlCommand(query, connection))
            using (SqlDataAdapter adapter = new SqlDataAdapter(command))
            {
                command.Parameters.AddRange(parameters);
                DataTable table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }
    }
}
