/*
 * Exports invoice XML documents from each configured company's database into folders on disk and
 * writes pipe-separated UUID|status list files next to them. The constructor reads the company
 * list (RFC, project id, two root paths) from an XML file into dtEmpresas. ProcessCanceledInvoices
 * and ProcessDistintXml then walk that list. For each entry they switch the process-wide CONFIG
 * project with VerifySelectProject and keep only entries whose RFC matches the selected company.
 * They pull rows through the wrappers around CLS_Comprobantes_DAL and restore the original project
 * in a finally block. CreateFileDirectory fills the folder fields that the routing code in
 * ProcessDistintXml and GetAllCanceledInvoices reads, so it must run first for each company.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using BraviLin.DataLayer;
using NASA.CONSOFT.CoreFoundation;
using NASA.CONSOFT.CoreFoundation.CHK_NET.EntityObjects;
using NASA.CONSOFT.CoreFoundation.Chk_Net.BusinessLayer;
using NASA.CONSOFT.CoreFoundation.ConsoftLicenseService;
using NASA.CONSOFT.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using NASA.PROCNASA.BackgroundTask;
using NASA.PROCNASA.BusinessLayer;
using static NASA.PROCNASA.GLOBAL;

namespace BraviLin.BusinessLayer
{
    /// <summary>
    /// Holds one company list and one DAL instance per object; the folder fields and the
    /// canceled-invoice table are overwritten on each call, so one instance should not run two
    /// processes at the same time.
    /// </summary>
    public class CLS_Comprobantes_BAL
    {
        #region Attributes

        /// <summary>
        /// Company list loaded once by the constructor; each row carries RFC, ProjectId (int),
        /// RutaFolder (root for the complement output) and RutaFacturas (root for the
        /// missing-document output).
        /// </summary>
        DataTable dtEmpresas;
        /// <summary>
        /// Result table of ProcessCanceledInvoices; it is rebuilt by CreateXmlTable at the start of
        /// every call, so rows from a previous call are discarded.
        /// </summary>
        DataTable dtXmlCanceled;
        /// <summary>
        /// Created in both constructors before anything else, because ConnectionString and every
        /// data wrapper dereference it.
        /// </summary>
        CLS_Comprobantes_DAL comprobantesDAL;
        /// <summary>
        /// File name only; GetEmpresas joins it to ExecutionPath, or to the current directory when
        /// ExecutionPath is blank.
        /// </summary>
        public static readonly string FileConfigTeltanor = "EmpresasTELTANORConfig.xml";



        /// <summary>
        /// Pass-through to the DAL's own connection string; it keeps no copy in this class.
        /// </summary>
        public string ConnectionString
        {

            get { return comprobantesDAL.ConnectionString; }
            set { this.comprobantesDAL.ConnectionString = value; }

        }
        /// <summary>
        /// Folder the configuration file is read from; GetEmpresas replaces a null or whitespace
        /// value with Environment.CurrentDirectory, so after construction it is never blank.
        /// </summary>
        public string ExecutionPath { get; set; }
        /// <summary>
        /// These folder paths stay empty until CreateFileDirectory sets them and then hold the last
        /// company processed; an empty value makes the routing code skip writing the file.
        /// </summary>
        private string PrincipalFolder = string.Empty;
        private string ClientesIngresoFolder = string.Empty;
        private string ClientesEgresoFolder = string.Empty;
        private string ClientesTrasladoFolder = string.Empty;
        private string ClientesPagoFolder = string.Empty;
        private string ProveedoresIngresoFolder = string.Empty;
        private string ProveedoresEgresoFolder = string.Empty;
        private string ProveedoresTrasladoFolder = string.Empty;
        private string ProveedoresPagoFolder = string.Empty;
        private string NominaEgresoFolder = string.Empty;
        private string NominaNominaFolder = string.Empty;
        /// <summary>
        /// Optional progress sink; when null, no WAITGRID or SHOWMSSG events are raised and
        /// processing runs silently.
        /// </summary>
        public CLS_BackgroundCallBack callBack = null;


        #endregion

        #region constructor
        /// <summary>
        /// Instantiate a new instance of the links bettwen sql procdures and c#
        /// </summary>
        public CLS_Comprobantes_BAL()
        {
            // The table schema must exist before GetEmpresas adds rows to it; any failure reading
            // the configuration surfaces here as an exception thrown from the constructor.
            this.comprobantesDAL = new CLS_Comprobantes_DAL();
            this.CreateTableEmpresas();
            this.GetEmpresas();
        }

        public CLS_Comprobantes_BAL(string path)
        {
            // Set before GetEmpresas runs so the configuration file is looked up under this path
            // rather than the current directory.
            this.ExecutionPath = path;

            this.comprobantesDAL = new CLS_Comprobantes_DAL();
            this.CreateTableEmpresas();
            this.GetEmpresas();
        }

        /// <summary>
        /// Defines the four columns GetEmpresas fills; ProjectId is typed int, so the (int) casts
        /// in the processing loops expect a value there for every row.
        /// </summary>
        public void CreateTableEmpresas()
        {
            this.dtEmpresas = new DataTable("Empresas");
            this.dtEmpresas.Columns.Add("RFC", typeof(string));
            this.dtEmpresas.Columns.Add("ProjectId", typeof(int));
            this.dtEmpresas.Columns.Add("RutaFolder", typeof(string));
            this.dtEmpresas.Columns.Add("RutaFacturas", typeof(string));
        }

        /// <summary>
        /// The column names contain spaces and match the header text written to the related list
        /// file, so a grid bound to this table shows the same captions.
        /// </summary>
        public void CreateXmlTable()
        {
            this.dtXmlCanceled = new DataTable("XmlCancelados");
            this.dtXmlCanceled.Columns.Add("UUID COMPLEMENTO", typeof(string));
            this.dtXmlCanceled.Columns.Add("ESTATUS_COMP", typeof(string));
            this.dtXmlCanceled.Columns.Add("UUID FACTURA", typeof(string));
            this.dtXmlCanceled.Columns.Add("ESTATUS_FAC", typeof(string));
            this.dtXmlCanceled.Columns.Add("RFC", typeof(string));
        }

        /// <summary>
        /// Reads the Xml configuration file to configure the paths and 
        /// projects for the execution
        /// </summary>
        private DataTable GetEmpresas()
        {
            DataSet xmlFile;
            String configFile = string.Empty;


            try
            {
                // Falling back here also stores the current directory in ExecutionPath for later
                // callers.
                if (string.IsNullOrWhiteSpace(this.ExecutionPath))
                {
                    this.ExecutionPath = Environment.CurrentDirectory;
                }

                configFile = Path.Combine(this.ExecutionPath, FileConfigTeltanor);

                // A missing file is created as an empty file before it is read, so the next run
                // finds it in place.
                if (!File.Exists(configFile))
                {
                    StreamWriter sw = new StreamWriter(configFile);
                    sw.Close();
                }


                xmlFile = new DataSet();
                // ReadXml infers one table per repeated element; the code looks for the table
                // named ImportacionBrinoTix and ignores any others.
                xmlFile.ReadXml(configFile);

                // A file whose content yields no tables ends up in the else branch, which throws;
                // a file with tables but no ImportacionBrinoTix table returns an empty company
                // list without error.
                if (xmlFile != null && xmlFile.Tables.Count > 0)
                {
                    if (xmlFile.Tables.Contains("ImportacionBrinoTix"))
                    {
                        foreach (DataRow node in xmlFile.Tables["ImportacionBrinoTix"].Rows)
                        {
                            // Each field is copied only when its column exists, so a missing
                            // column leaves DBNull in the row; a missing ProjectId would later
                            // make the (int) cast in the processing loops throw.
                            DataRow newRow = this.dtEmpresas.NewRow();
                            if (xmlFile.Tables["ImportacionBrinoTix"].Columns.Contains("RFC"))
                            {
                                newRow["RFC"] = node["RFC"];
                            }

                            if (xmlFile.Tables["ImportacionBrinoTix"].Columns.Contains("ProjectId"))
                            {
                                newRow["ProjectId"] = node["ProjectId"];
                            }

                            if (xmlFile.Tables["ImportacionBrinoTix"].Columns.Contains("RutaFolder"))
                            {
                                newRow["RutaFolder"] = node["RutaFolder"];
                            }

                            if (xmlFile.Tables["ImportacionBrinoTix"].Columns.Contains("RutaFacturas"))
                            {
                                newRow["RutaFacturas"] = node["RutaFacturas"];
                            }

                            this.dtEmpresas.Rows.Add(newRow);
                        }
                    }

                }
                else
                {
                    // This exception is caught by the handler below and rethrown with the method
                    // prefix.
                    throw new System.Exception("El archivo no contiene registros");
                }
            }
            catch (System.Exception ex)
            {
                // Only the message is carried into the new exception, prefixed with the method
                // name, so a caller sees for example "GetEmpresas(): El archivo no contiene
                // registros".
                throw new System.Exception("GetEmpresas(): " + ex.Message);
            }
            return this.dtEmpresas;
        }

        /// <summary>
        /// Calls GetMaestraDAL and discards any result; both processing loops call it just before
        /// their data queries for each matched company, and failures come back prefixed with
        /// "GetHeadersTable: ".
        /// </summary>
        private void GetHeadersTables()
        {
            try
            {
                this.comprobantesDAL.GetMaestraDAL();

            }
            catch (System.Exception ex)
            {
                throw new System.Exception("GetHeadersTable: " + ex.Message);
            }
        }

        #endregion

        #region Nuevos Métodos

        /// <summary>
        /// Builds the output tree for one company and stores every leaf in the instance fields, so
        /// the routing switches in ProcessDistintXml and GetAllCanceledInvoices write into this
        /// company's folders until the next call replaces them.
        /// </summary>
        private void CreateFileDirectory(string principalPath, string RFC)
        {
            // Example: principalPath "D:/Out" and RFC "XYZ" give
            // "D:/Out/XYZ/Comprobantes_Faltantes_ERP", and the client income leaf becomes
            // "D:/Out/XYZ/Comprobantes_Faltantes_ERP/Clientes/ingreso".
            PrincipalFolder = principalPath + @"/" + RFC + @"/Comprobantes_Faltantes_ERP";

            string clientesFolder = PrincipalFolder + @"/Clientes";
            ClientesIngresoFolder = clientesFolder + @"/ingreso";
            ClientesEgresoFolder = clientesFolder + @"/egreso";
            ClientesPagoFolder = clientesFolder + @"/pago";
            ClientesTrasladoFolder = clientesFolder + @"/traslado";

            string proveedoresFolder = PrincipalFolder + @"/Proveedores";
            ProveedoresIngresoFolder = proveedoresFolder + @"/ingreso";
            ProveedoresEgresoFolder = proveedoresFolder + @"/egreso";
            ProveedoresPagoFolder = proveedoresFolder + @"/pago";
            ProveedoresTrasladoFolder = proveedoresFolder + @"/traslado";

            string nominaFolder = PrincipalFolder + @"/Recibos de Nómina";
            NominaEgresoFolder = nominaFolder + @"/egreso";
            NominaNominaFolder = nominaFolder + @"/nomina";

            // Each level is checked and created in order from parent to child; existing folders
            // and their files are left as they are.
            if (!Directory.Exists(PrincipalFolder))
            {
                Directory.CreateDirectory(PrincipalFolder);
            }

            #region Clientes
            if (!Directory.Exists(clientesFolder))
            {
                Directory.CreateDirectory(clientesFolder);
            }
            if (!Directory.Exists(ClientesIngresoFolder))
            {
                Directory.CreateDirectory(ClientesIngresoFolder);
            }
            if (!Directory.Exists(ClientesEgresoFolder))
            {
                Directory.CreateDirectory(ClientesEgresoFolder);
            }
            if (!Directory.Exists(ClientesPagoFolder))
            {
                Directory.CreateDirectory(ClientesPagoFolder);
            }
            if (!Directory.Exists(ClientesTrasladoFolder))
            {
                Directory.CreateDirectory(ClientesTrasladoFolder);
            }
            #endregion

            #region Proveedores
            if (!Directory.Exists(proveedoresFolder))
            {
                Directory.CreateDirectory(proveedoresFolder);
            }
            if (!Directory.Exists(ProveedoresIngresoFolder))
            {
                Directory.CreateDirectory(ProveedoresIngresoFolder);
            }
            if (!Directory.Exists(ProveedoresEgresoFolder))
            {
                Directory.CreateDirectory(ProveedoresEgresoFolder);
            }
            if (!Directory.Exists(ProveedoresPagoFolder))
            {
                Directory.CreateDirectory(ProveedoresPagoFolder);
            }
            if (!Directory.Exists(ProveedoresTrasladoFolder))
            {
                Directory.CreateDirectory(ProveedoresTrasladoFolder);
            }
            #endregion

            #region Nominas
            if (!Directory.Exists(nominaFolder))
            {
                Directory.CreateDirectory(nominaFolder);
            }
            if (!Directory.Exists(NominaEgresoFolder))
            {
                Directory.CreateDirectory(NominaEgresoFolder);
            }
            if (!Directory.Exists(NominaNominaFolder))
            {
                Directory.CreateDirectory(NominaNominaFolder);
            }
            #endregion
        }

        /// <summary>
        /// Processes the Canceled Invoices
        /// </summary>
        public DataTable ProcessCanceledInvoices()
        {
            // A fresh table on every call, so the returned rows only describe the companies
            // processed in this run.
            this.CreateXmlTable();
            // The selected project is saved before the loop changes it, so the finally block can
            // switch back to it.
            string proyectoActual = CONFIG.ProjectCode;
            try
            {
                if (dtEmpresas != null && dtEmpresas.Rows.Count > 0)
                {

                    DataTable dtComp;

                    foreach (DataRow node in dtEmpresas.Rows)
                    {
                        // The cast expects an int in ProjectId, which the typed column in
                        // dtEmpresas provides when the configuration supplies a numeric value.
                        int proyecto = (int)node["ProjectId"];
                        // Switching the project rewrites the global CONFIG connection settings;
                        // the company lookup on the next line runs after that switch.
                        VerifySelectProject(proyecto);
                        CLS_CompaniaInfo companiaInfo = new NASA.CONSOFT.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_CompaniaBAL().GetCompaniaInfo();

                        // Only a configuration row whose RFC equals the selected company's RFC is
                        // processed; a mismatch skips that row silently.
                        if (companiaInfo.Rfc == node["RFC"].ToString())
                        {
                            // Output folder for the per-run lists and the complement XML files,
                            // under RutaFolder rather than RutaFacturas.
                            string mRutaCaceladosFacturas =
                                node["RutaFolder"].ToString() + @"/" + companiaInfo.Rfc +
                                @"/Complementos_Pago_Cambio_estatus";
                            if (!Directory.Exists(mRutaCaceladosFacturas))
                            {
                                Directory.CreateDirectory(mRutaCaceladosFacturas);
                            }

                            // One timestamp serves both the query and the yyyyMMdd suffix of the
                            // daily file names, so they agree even if the run crosses midnight.
                            DateTime fecha = DateTime.Now;

                            // Runs before each query for this company, in the same order as in
                            // ProcessDistintXml.
                            this.GetHeadersTables();
                            // The rows are read below through the UUID, ESTATUS, XML, VALID,
                            // CANCELED and Num_doc columns, so the query result must supply them.
                            dtComp = this.GetCanceledInvoices(fecha);
                            if (dtComp != null && dtComp.Rows.Count > 0)
                            {
                                string uuidsHeaders = "UUID|ESTATUS";
                                string uuidsRelacionadosHeaders =
                                    "UUID COMPLEMENTO|ESTATUS_COMP|UUID FACTURA|ESTATUS_FAC";
                                // These flags record whether each history file is missing before
                                // AppendText creates it, so the header line is written only once
                                // per history file.
                                bool addHeaders = false;
                                bool addHeadersRelacionados = false;

                                #region AgregarHeaders en Archivo Historico y nuevo Archivo

                                using StreamWriter swUuids =
                                    new StreamWriter(mRutaCaceladosFacturas + @"/ListaUUIDImportados_" +
                                                     fecha.ToString("yyyyMMdd") + ".txt");
                                using StreamWriter swUuidsRelacionados =
                                    new StreamWriter(mRutaCaceladosFacturas +
                                                     @"/ListaUUIDRelacionados_" +
                                                     fecha.ToString("yyyyMMdd") + ".txt");

                                // History files go in a separate Complementos_Pago folder and
                                // accumulate across runs, while the daily files above are
                                // overwritten on each run of the same day.
                                string comprobantesPath = node["RutaFolder"].ToString() + @"/" +
                                                          companiaInfo.Rfc + @"/Complementos_Pago";

                                if (!Directory.Exists(comprobantesPath))
                                {
                                    Directory.CreateDirectory(comprobantesPath);
                                }

                                // The daily files always start with a header, because StreamWriter
                                // on a path replaces any earlier file.
                                swUuids.WriteLine(uuidsHeaders);
                                swUuidsRelacionados.WriteLine(uuidsRelacionadosHeaders);


                                // The checks must come before File.AppendText, which creates the
                                // file and would make both flags false.
                                if (!File.Exists(comprobantesPath + @"/ListaUUIDImportados_Historico" + ".txt"))
                                {
                                    addHeaders = true;
                                }

                                if (!File.Exists(comprobantesPath + @"/ListaUUIDRelacionados_Historico" + ".txt"))
                                {
                                    addHeadersRelacionados = true;
                                }

                                using StreamWriter swUuidsResumen =
                                    File.AppendText(comprobantesPath + @"/ListaUUIDImportados_Historico" + ".txt");
                                if (addHeaders)
                                {
                                    swUuidsResumen.WriteLine(uuidsHeaders);
                                }

                                using StreamWriter swUuidsRelacionadosResumen =
                                    File.AppendText(comprobantesPath + @"/ListaUUIDRelacionados_Historico" +
                                                    ".txt");
                                if (addHeadersRelacionados)
                                {
                                    swUuidsRelacionadosResumen.WriteLine(uuidsRelacionadosHeaders);
                                }

                                #endregion

                                // One-based counter for the progress text; for example the third
                                // of 10 rows shows "XYZ: Descargando 3/10".
                                int i = 1;
                                foreach (DataRow row in dtComp.Rows)
                                {
                                    if (callBack != null)
                                    {
                                        callBack.FireEvent(new CLS_BackgroundResponseInfo()
                                        {
                                            StepCustom = "WAITGRID",
                                            StrValue = string.Format("{0}: Descargando {1}/{2}", companiaInfo.Rfc, i,
                                                                     dtComp.Rows.Count)
                                        });
                                    }
                                    // Built once per complement and used as the prefix of every
                                    // related line, for example "uuidC|Vigente|uuidF|Cancelado".
                                    string status = $"{row["UUID"]}|{row["ESTATUS"]}";
                                    string file = row["UUID"].ToString() + ".xml";
                                    string ruta = mRutaCaceladosFacturas + @"/" + file;
                                    // The XML file is written only when content exists, and a file
                                    // with the same UUID name is overwritten.
                                    if (!string.IsNullOrEmpty(row["XML"].ToString()))
                                    {
                                        StreamWriter sw = new StreamWriter(ruta);
                                        sw.Write(row["XML"].ToString());
                                        sw.Close();
                                    }
                                    // A complement reaches the UUID lists only when VALID or
                                    // CANCELED holds text; with both empty it is still written to
                                    // disk and added to the result table.
                                    if (!string.IsNullOrEmpty(row["VALID"].ToString()) ||
                                        !string.IsNullOrEmpty(row["CANCELED"].ToString()))
                                    {
                                        swUuids.WriteLine(status);
                                        swUuidsResumen.WriteLine(status);
                                    }
                                    // This row describes the complement alone, with UUID FACTURA
                                    // and ESTATUS_FAC left unset, and is only added when no
                                    // related invoice row replaces it.
                                    DataRow nRow = dtXmlCanceled.NewRow();
                                    nRow["UUID COMPLEMENTO"] = row["UUID"].ToString();
                                    nRow["ESTATUS_COMP"] = row["ESTATUS"].ToString();
                                    nRow["RFC"] = companiaInfo.Rfc;

                                    #region Facturas
                                    // Each returned row can carry an IdDocumentoSAT; an empty one
                                    // stands for a complement that pays no document.
                                    DataTable dtLoteComps = GetAssociatedXml(row["Num_doc"].ToString());    //Obtener el xml (Se obtienen los IdDocumentoSAT)
                                    if (dtLoteComps != null && dtLoteComps.Rows.Count > 0)
                                    {
                                        // The counter is shared by both fallback branches below,
                                        // so nRow is added at most once per complement; adding the
                                        // same DataRow twice would throw.
                                        int rowCont = 0;
                                        string text = string.Empty;
                                        foreach (DataRow rowLote in dtLoteComps.Rows)
                                        {
                                            if (!string.IsNullOrEmpty(rowLote["IdDocumentoSAT"].ToString()))
                                            {
                                                DataTable dtEstatus =
                                                    GetAssociatedXmlStatus(
                                                        rowLote["IdDocumentoSAT"]
                                                            .ToString()); //Obtener los UUIDSat (Obteniendo los IdDocumentoSAT, busca los atributos: UUIDSAT y ESTATUS)
                                                if (dtEstatus != null && dtEstatus.Rows.Count > 0)
                                                {
                                                    // Only the first status row is used, even if the
                                                    // lookup returns more than one.
                                                    DataRow rowEstatus = dtEstatus.Rows[0];
                                                    // When UUIDSAT is empty nothing is added for this
                                                    // document and the counter is not advanced.
                                                    if (rowEstatus["UUIDSAT"].ToString() != null &&
                                                        !string.IsNullOrEmpty(rowEstatus["UUIDSAT"].ToString()))
                                                    {
                                                        #region Para DataTable XmlCancelados
                                                        text = rowEstatus["UUIDSAT"].ToString() + "|" +
                                                                    rowEstatus["ESTATUS"].ToString();
                                                        // One row per related invoice; for example a
                                                        // complement paying two documents with known UUIDs
                                                        // yields two rows repeating the complement UUID and
                                                        // status.
                                                        DataRow dtRow = dtXmlCanceled.NewRow();
                                                        dtRow["UUID COMPLEMENTO"] =
                                                            row["UUID"]
                                                                .ToString(); //UUID del comp pago. (Campo siempre se debe llenar)
                                                        dtRow["ESTATUS_COMP"] =
                                                            row["ESTATUS"]
                                                                .ToString(); //Estatus del comp pago. (Campo siempre se debe llenar)
                                                        dtRow["UUID FACTURA"] = rowEstatus["UUIDSAT"]
                                                            .ToString(); //UUID de la factura. (UUIDSAT)
                                                        dtRow["ESTATUS_FAC"] = rowEstatus["ESTATUS"]
                                                            .ToString(); //Estatus de la factura. (Estatus)
                                                        dtRow["RFC"] = companiaInfo.Rfc;
                                                        dtXmlCanceled.Rows.Add(dtRow);
                                                        #endregion

                                                        #region ListaUUIDRelacionados_
                                                        // The same line goes to the daily file and to the
                                                        // history file, keeping both in step.
                                                        swUuidsRelacionados.WriteLine(status + "|" + text);

                                                        swUuidsRelacionadosResumen.WriteLine(status + "|" + text);
                                                        #endregion
                                                    }
                                                }
                                                else
                                                {
                                                    // When no status is found the complement's own row
                                                    // is added instead, but only on the first such miss.
                                                    rowCont += 1;
                                                    if (rowCont <= 1)
                                                    {
                                                        dtXmlCanceled.Rows.Add(nRow);
                                                    }
                                                }
                                            }
                                            // The left join gives one empty document when the complement pays none: it is listed once.
                                            else if (++rowCont == 1)
                                            {
                                                // Example: documents A (status found) and an empty
                                                // id produce A's related row plus the bare
                                                // complement row, which is added once.
                                                dtXmlCanceled.Rows.Add(nRow);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no documents returned at all, the complement is
                                        // still reported by itself.
                                        dtXmlCanceled.Rows.Add(nRow);
                                    }
                                    #endregion
                                    i++;
                                }
                                // All four writers are closed here; the using declarations dispose
                                // them again when the block ends.
                                swUuidsRelacionados.Close();
                                swUuids.Close();
                                swUuidsResumen.Close();
                                swUuidsRelacionadosResumen.Close();
                            }
                        }
                    }
                }
                else
                {
                    if (callBack != null)
                    {
                        callBack.FireEvent(new CLS_BackgroundResponseInfo()
                        {
                            StepCustom = "SHOWMSSG",
                            MssgGral = "No se encontro informacion de configuracion multiempresa"
                        });
                    }
                }
                // When dtEmpresas has no rows, the result is the empty table after the SHOWMSSG
                // event.
                return dtXmlCanceled;
            }
            catch (System.Exception ex)
            {
                // Only the message is kept, prefixed with the method name; the finally block below
                // still runs.
                throw new Exception("ProcessCanceledInvoices: " + ex.Message);
            }
            finally
            {
                // Restores the project that was selected before the call, even after an exception.
                this.VerifySelectProject(Convert.ToInt32(proyectoActual));
            }
        }


        #region Faltantes a nivel diferenciado
        /// <summary>
        /// Procesa los xml que han sido actualizados y los extrae hacia la ruta especificada en el archivo de configuración
        /// </summary>
        /// <param name="starDate">Fecha inicial para buscar los xml que fueron actualizados</param>
        /// <param name="endDate">Fecha final para buscar los xml actualizados</param>
        public void AutomaticProcessDistinctXML(DateTime starDate, DateTime endDate)
        {
            try
            {
                // Runs ProcessDistintXml with no RFC, so every configured company is processed,
                // and prefixes any error message with this method's name.
                this.ProcessDistintXml(starDate, endDate);
            }
            catch (System.Exception ex)
            {
                throw new Exception("AutomaticProcessDistinctXML: " + ex.Message);
            }
        }

        /// <summary>
        /// Exports, per matching company, the canceled XML documents and then the missing documents
        /// for the date range into the folder tree built by CreateFileDirectory; when RFC is given,
        /// only configuration rows with that RFC are processed.
        /// </summary>
        public void ProcessDistintXml(DateTime starDate, DateTime endDate, string RFC = "")
        {
            // Saved so the finally block can return to the project that was active before the
            // loop.
            string proyectoActual = CONFIG.ProjectCode;
            try
            {
                if (this.dtEmpresas != null && this.dtEmpresas.Rows.Count > 0)
                {
                    // Select() with no filter returns every row, which is the default when no RFC
                    // is passed.
                    DataRow[] filas = this.dtEmpresas.Select();
                    if (!String.IsNullOrWhiteSpace(RFC))
                    {
                        // Single quotes are doubled to keep the filter literal intact; for example
                        // O'B becomes RFC='O''B'.
                        filas = this.dtEmpresas.Select("RFC='" + RFC.Replace("'", "''") + "'");
                    }
                    
                    foreach (DataRow node in filas)
                    {
                        // Same precondition as in ProcessCanceledInvoices: every row needs an
                        // integer ProjectId.
                        int proyecto = (int)node["ProjectId"];
                        VerifySelectProject(proyecto);

                        CLS_CompaniaInfo companiaInfo = new NASA.CONSOFT.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_CompaniaBAL().GetCompaniaInfo();

                        // Rows whose RFC differs from the selected company are skipped without a
                        // message.
                        if (companiaInfo.Rfc == node["RFC"].ToString())
                        {
                            // From here RFC holds this row's value, which the queries below and
                            // the later filter use.
                            RFC = node["RFC"].ToString();
                            DataTable dtXml;

                            // Uses RutaFacturas as the root and must run before
                            // GetAllCanceledInvoices, because that method routes files through the
                            // folder fields this call sets.
                            CreateFileDirectory(node["RutaFacturas"].ToString(), companiaInfo.Rfc);

                            #region Carpeta OldComprobantesBlackList

                            GetHeadersTables();
                            // Canceled documents are written first, then the missing ones; both go
                            // into the same typed folders.
                            GetAllCanceledInvoices(RFC, starDate, endDate);
                            // Each returned row must supply Num_Doc and ESTATUS; the XML itself is
                            // fetched per row below.
                            dtXml = GetXmlDiference(starDate, endDate, RFC);

                            #endregion

                            // The counter advances for every row, including rows that end up not
                            // written, so the progress count matches the row count.
                            int i = 1;
                            if (dtXml != null && dtXml.Rows.Count > 0)
                            {
                                foreach (DataRow row in dtXml.Rows)
                                {
                                    if (callBack != null)
                                    {
                                        callBack.FireEvent(new CLS_BackgroundResponseInfo()
                                        {
                                            StepCustom = "WAITGRID",
                                            StrValue = string.Format("Descargando {0}/{1}", i, dtXml.Rows.Count)
                                        });
                                    }

                                    // The lookup uses the company RFC together with the document
                                    // number.
                                    DataTable dtXmlComp = this.GetXml(row["Num_Doc"].ToString(), RFC);
                                    if (dtXmlComp != null && dtXmlComp.Rows.Count > 0)
                                    {
                                        // Only the first match is exported, and a document with
                                        // empty xmlSAT is skipped.
                                        DataRow rowXmlComp = dtXmlComp.Rows[0];
                                        if (!string.IsNullOrEmpty(rowXmlComp["xmlSAT"].ToString()))
                                        {
                                            string file = rowXmlComp["UUIDSAT"].ToString() + ".xml";
                                            string ruta = string.Empty;
                                            // An ORIGEN or TipoDocumento that is DBNull becomes
                                            // null through the as cast, matches no case and leaves
                                            // ruta empty.
                                            switch (rowXmlComp["ORIGEN"] as string)
                                            {
                                                case "Clientes":
                                                    switch (rowXmlComp["TipoDocumento"] as string)
                                                    {
                                                        case "ingreso":
                                                            ruta = ClientesIngresoFolder;
                                                            break;
                                                        case "egreso":
                                                            ruta = ClientesEgresoFolder;
                                                            break;
                                                        case "pago":
                                                            ruta = ClientesPagoFolder;
                                                            break;
                                                        case "traslado":
                                                            ruta = ClientesTrasladoFolder;
                                                            break;
                                                    }
                                                    break;
                                                case "Proveedores":
                                                    switch (rowXmlComp["TipoDocumento"] as string)
                                                    {
                                                        case "ingreso":
                                                            ruta = ProveedoresIngresoFolder;
                                                            break;
                                                        case "egreso":
                                                            ruta = ProveedoresEgresoFolder;
                                                            break;
                                                        case "pago":
                                                            ruta = ProveedoresPagoFolder;
                                                            break;
                                                        case "traslado":
                                                            ruta = ProveedoresTrasladoFolder;
                                                            break;
                                                    }
                                                    break;
                                                // Payroll documents only have egreso and nomina
                                                // folders; any other type leaves ruta empty.
                                                case "Recibos de Nómina":
                                                    if (rowXmlComp["TipoDocumento"].ToString() == "egreso")
                                                    {
                                                        ruta = NominaEgresoFolder;
                                                    }
                                                    else if (rowXmlComp["TipoDocumento"].ToString() == "nomina")
                                                    {
                                                        ruta = NominaNominaFolder;
                                                    }
                                                    break;
                                            }


                                            // Documents with no matching folder are skipped
                                            // without any message or list entry.
                                            if (!string.IsNullOrEmpty(ruta))
                                            {
                                                StreamWriter sw = new StreamWriter(ruta + @"/" + file);
                                                sw.Write(rowXmlComp["xmlSAT"].ToString());
                                                sw.Close();
                                                // The import list is appended per folder and per
                                                // day, so running twice in one day adds the entries
                                                // twice.
                                                string dia = DateTime.Now.ToString("yyyyMMdd");
                                                string path = ruta + @"/" + "ComprobantesImportados" + dia + ".txt";
                                                // The status comes from the difference row, not from
                                                // the XML row; for example "uuid|Vigente".
                                                string uuidStatus = rowXmlComp["UUIDSAT"].ToString() + "|" +
                                                        row["ESTATUS"].ToString();
                                                StreamWriter txtUuid = File.AppendText(path);
                                                txtUuid.WriteLine(uuidStatus);
                                                txtUuid.Close();


                                            }

                                        }
                                    }
                                    i++;
                                }
                            }
                        }
                    }
                }
                
                // Returns normally even when no company matched or dtEmpresas was empty.
                return;
            }
            catch (Exception ex)
            {
                // Only the original message is rethrown, without a method prefix, unlike the other
                // methods.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Restores the project that was active before the call; VerifySelectProject
                // ignores ids that are zero or negative.
                VerifySelectProject(Convert.ToInt32(proyectoActual));
            } 
            
        }

        /// <summary>
        /// Writes each canceled document that has XML into the typed folder chosen from ORIGEN and
        /// TipoDocumento and appends UUID|ESTATUS to that folder's ComprobantesCancelados list for
        /// today; it relies on CreateFileDirectory having set the folder fields for the same
        /// company.
        /// </summary>
        public void GetAllCanceledInvoices(string RFC, DateTime FIni, DateTime FFin)
        {
            try
            {
                // Each row needs XML, UUID, ORIGEN, TipoDocumento and ESTATUS columns for the
                // steps below.
                DataTable dtAllCanceled = GetAllCanceledXml(RFC, FIni, FFin);
                if (dtAllCanceled != null && dtAllCanceled.Rows.Count > 0)
                {
                    foreach (DataRow row in dtAllCanceled.Rows)
                    {
                        //Valida si existe el Xml en la base de datos
                        if (!string.IsNullOrEmpty(row["XML"].ToString()))
                        {
                            // The file is named after UUID and replaces any file already in that
                            // folder with the same name.
                            string file = row["UUID"].ToString() + ".xml";
                            string ruta = string.Empty;
                            switch (row["ORIGEN"] as string)
                            {
                                case "Clientes":
                                    switch (row["TipoDocumento"] as string)
                                    {
                                        case "ingreso":
                                            ruta = ClientesIngresoFolder;
                                            break;
                                        case "egreso":
                                            ruta = ClientesEgresoFolder;
                                            break;
                                        case "pago":
                                            ruta = ClientesPagoFolder;
                                            break;
                                        case "traslado":
                                            ruta = ClientesTrasladoFolder;
                                            break;
                                    }
                                    break;
                                case "Proveedores":
                                    switch (row["TipoDocumento"] as string)
                                    {
                                        case "ingreso":
                                            ruta = ProveedoresIngresoFolder;
                                            break;
                                        case "egreso":
                                            ruta = ProveedoresEgresoFolder;
                                            break;
                                        case "pago":
                                            ruta = ProveedoresPagoFolder;
                                            break;
                                        case "traslado":
                                            ruta = ProveedoresTrasladoFolder;
                                            break;
                                    }
                                    break;
                                case "Recibos de Nómina":
                                    if (row["TipoDocumento"].ToString() == "egreso")
                                    {
                                        ruta = NominaEgresoFolder;
                                    }
                                    else if (row["TipoDocumento"].ToString() == "nomina")
                                    {
                                        ruta = NominaNominaFolder;
                                    }
                                    break;
                            }

                            // If CreateFileDirectory has not been called yet, every folder field
                            // is empty and nothing is written.
                            if (!string.IsNullOrEmpty(ruta))
                            {
                                string dia = DateTime.Now.ToString("yyyyMMdd");
                                string path = ruta + @"/" + "ComprobantesCancelados" + dia + ".txt";
                                string LstRelacionUUidCancelado = row["UUID"].ToString() + "|" +
                                    row["ESTATUS"].ToString();

                                // The XML is written before the list line, so a listed UUID always
                                // has its file in the same folder.
                                StreamWriter sw = new StreamWriter(ruta + @"/" + file);
                                sw.Write(row["XML"].ToString());
                                sw.Close();
                                StreamWriter txt = File.AppendText(path);
                                txt.WriteLine(LstRelacionUUidCancelado);
                                txt.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is rethrown; the caller's finally block still restores the
                // project.
                throw new Exception(ex.Message);
            }
        }

        #endregion

        #endregion

        #region Métodos para DAL

        /// <summary>
        /// Switches the process-wide CONFIG to the given project and rebuilds its connection
        /// strings; callers save ProjectCode before calling it and call it again in finally to
        /// switch back.
        /// </summary>
        private void VerifySelectProject(int idProject)
        {
            // Zero or a negative id leaves CONFIG unchanged.
            if (idProject > 0)
            {
                // The local project list is tried first; the license service is queried only when
                // no project is found there.
                NASA.CONSOFT.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo oProject = new CLS_Project().GetProjectFromSys(idProject);
                // A null result means the id is not in the local list, so the remote lookup below
                // supplies the data.
                if (oProject == null)
                {
                    using (Service service = new Service())
                    {
                        service.AuthSoapHdValue = new AuthSoapHd();
                        // Each fixed credential string goes through AES256_Decrypt and then
                        // Encrypt before it is placed in the SOAP header.
                        service.AuthSoapHdValue.UserName = CLS_Encryption.Encrypt(CLS_Encryption.AES256_Decrypt("ENCRYPTED_SERVICE_USER_PLACEHOLDER"));
                        service.AuthSoapHdValue.Password = CLS_Encryption.Encrypt(CLS_Encryption.AES256_Decrypt("ENCRYPTED_SERVICE_PASSWORD_PLACEHOLDER"));
                        NASA.CONSOFT.CoreFoundation.ConsoftLicenseService.CLS_ProjectInfo projectInfo = service.GetProject(Convert.ToInt32(idProject));

                        // An unknown project ends the whole process with exit code 0 after the
                        // message, so the callers' finally blocks do not run.
                        if (projectInfo == null)
                        {
                            MessageBox.Show(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", idProject));
                            System.Environment.Exit(0);
                        }

                        // Copies the remote fields into a local project object so the CONFIG
                        // assignments below handle both sources the same way.
                        oProject = new NASA.CONSOFT.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo();
                        oProject.EstuderDatabase = projectInfo.EstuderDatabsase;
                        oProject.PasswordDatabase = projectInfo.PasswordDatabase;
                        oProject.EbookDatabase = projectInfo.EbookDatabase;
                        oProject.PasswordPassword = projectInfo.PasswordPassword;
                        oProject.ConfigurationName = projectInfo.ConfigurationName;
                        oProject.PasswordServer = projectInfo.PasswordServer;
                        oProject.PasswordUser = projectInfo.PasswordUser;
                        // With no local serial, the license code becomes "0" and the license
                        // serial is empty.
                        oProject.IdSerial = 0;
                        oProject.Id = projectInfo.Id;
                        oProject.LicenseObjectId = projectInfo.LicenseObjectId;
                        oProject.LicenseSerial = string.Empty;
                    }
                }

                // All later connection strings are built from these static values, so every query
                // after this call uses the newly selected project.
                CONFIG.DbEstuder = oProject.EstuderDatabase;
                CONFIG.DbPass = oProject.PasswordDatabase;
                CONFIG.DbSystem = oProject.EbookDatabase;
                CONFIG.Password = oProject.PasswordPassword;
                CONFIG.ProjectName = oProject.ConfigurationName;
                CONFIG.Server = oProject.PasswordServer;
                CONFIG.Username = oProject.PasswordUser;
                CONFIG.LicenseCode = oProject.IdSerial.ToString();
                CONFIG.ProjectCode = oProject.Id.ToString();
                CONFIG.LicenseObjectId = oProject.LicenseObjectId;
                CONFIG.LicenseSerial = oProject.LicenseSerial;

                // A non-empty user name selects SQL authentication with user and password;
                // otherwise integrated security is used. Example: server " S1 " and user "u"
                // produce "server=S1;uid=u;..." after trimming.
                if (!string.IsNullOrEmpty(CONFIG.Username))
                {
                    CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                                                 CONFIG.Server.Trim(),
                                                 CONFIG.Username.Trim(),
                                                 CONFIG.Password.Trim(),
                                                 CONFIG.DbSystem.Trim());
                    CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                                                 CONFIG.Server.Trim(),
                                                 CONFIG.Username.Trim(),
                                                 CONFIG.Password.Trim(),
                                                 CONFIG.DbPass.Trim());
                    CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                                                 CONFIG.Server.Trim(),
                                                 CONFIG.Username.Trim(),
                                                 CONFIG.Password.Trim(),
                                                 CONFIG.DbEstuder.Trim());
                }
                else
                {
                    // Integrated security puts the catalog before the server and sends no
                    // credentials.
                    CONFIG.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbSystem.Trim(), CONFIG.Server.Trim());
                    CONFIG.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbPass.Trim(), CONFIG.Server.Trim());
                    CONFIG.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbEstuder.Trim(), CONFIG.Server.Trim());
                }


                // The short names are mapped crosswise: SIST takes the Estuder string and BOOK
                // takes the System string.
                CONFIG.CONN_STRING_SIST = CONFIG.EstuderConnectionString;
                CONFIG.CONN_STRING_PASS = CONFIG.PassConnectionString;
                CONFIG.CONN_STRING_BOOK = CONFIG.SystemConnectionString;
                // Only the system connection is tested; on failure a message is shown and the
                // process exits with code 0.
                if (!NASA.PROCNASA.DataAccess.SqlHelper.VerifyDatabaseConnection(CONFIG.SystemConnectionString))
                {
                    MessageBox.Show(string.Format(
                        "No fue posible contectarse al proyecto especificado: {0}",
                        idProject));
                    Environment.Exit(0);
                }


            }
        }

        /// <summary>
        /// Passes the run time to the DAL and prefixes any error with this method's name;
        /// ProcessCanceledInvoices uses the rows as the complements to export.
        /// </summary>
        public DataTable GetCanceledInvoices(DateTime date)
        {
            try
            {
                return this.comprobantesDAL.GetCanceledInvoices(date);
            }
            catch (System.Exception ex)
            {
                throw new Exception("GetCanceledInvoices: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the documents for the RFC and date range that ProcessDistintXml exports as
        /// missing; errors carry the method name as prefix.
        /// </summary>
        public DataTable GetXmlDiference(DateTime FechaInicial, DateTime FechaFinal, string RFC)
        {
            try
            {
                return this.comprobantesDAL.GetXmlDiference(FechaInicial, FechaFinal, RFC);
            }
            catch (System.Exception ex)
            {
                throw new Exception("GetXmlDiference: " + ex.Message);
            }
        }

        /// <summary>
        /// Fetches the stored XML of one document for one company; ProcessDistintXml reads only the
        /// first returned row.
        /// </summary>
        public DataTable GetXml(string num_doc, string RFC)
        {
            try
            {
                return this.comprobantesDAL.GetXml(num_doc, RFC);
            }
            catch (System.Exception ex)
            {
                throw new Exception("GetXml: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the documents linked to one complement number; each row's IdDocumentoSAT feeds
        /// GetAssociatedXmlStatus.
        /// </summary>
        public DataTable GetAssociatedXml(string num_doc)
        {
            try
            {
                return this.comprobantesDAL.GetAssociatedXml(num_doc);
            }
            catch (System.Exception ex)
            {
                throw new Exception("GetAssociatedXml: " + ex.Message);
            }
        }

        /// <summary>
        /// Despite the parameter name, ProcessCanceledInvoices passes an IdDocumentoSAT here and
        /// reads UUIDSAT and ESTATUS from the first row.
        /// </summary>
        public DataTable GetAssociatedXmlStatus(string UUID)
        {
            try
            {
                return this.comprobantesDAL.GetAssociatedXmlStatus(UUID);
            }
            catch (System.Exception ex)
            {
                throw new Exception("GetAssociatedXmlStatus: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the canceled documents with their XML for the RFC and range, which
        /// GetAllCanceledInvoices writes into the typed folders.
        /// </summary>
        public DataTable GetAllCanceledXml(string RFC, DateTime FechaInicial, DateTime FechaFinal)
        {
            try
            {
                return comprobantesDAL.GetAllCanceledXml(RFC, FechaInicial, FechaFinal);
            }
            catch (System.Exception ex)
            {
                throw new Exception("GetAllCanceledXml: " + ex.Message);
            }
        }

        #endregion

    }
}
