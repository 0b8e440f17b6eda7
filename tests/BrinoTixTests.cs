using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BraviLin.BusinessLayer;
using BrinoTix.Classes;
using BrinoTix.Forms;
using DevExpress.XtraBars;
using NASA.PROCNASA;
using Xunit;

namespace Tests
{
    /// <summary>BrinoTix's start, sign-in and options, as its command line runs them.</summary>
    [Collection("StandIn")]
    public class BrinoTixTests
    {
        private static readonly DateTime Today = DateTime.Today;
        private readonly StandIn standIn;

        public BrinoTixTests(StandIn standIn)
        {
            this.standIn = standIn;
            standIn.Reset();
        }

        /// <summary>
        /// With settings, Nasa.xml is copied with ",&lt;port&gt;;" in its connection string changed
        /// to ",1;", so no database answers and the message names project 1 and option ANCJ.
        /// Without settings there is no Nasa.xml, and the message names that file.
        /// </summary>
        [Theory]
        [InlineData(true, "No fue posible conectarse con los datos de conexion: Proyecto 1[ANCJ]")]
        [InlineData(false, "Nasa.xml")]
        public void UnattendedStart_WithNoDatabaseOrNoSettings_WritesTheEventLogAndExits(bool settings, string message)
        {
            string folder = Directory.CreateDirectory(Path.Combine(standIn.Folder, "sin-servidor-" + settings)).FullName;
            if (settings)
                File.WriteAllText(Path.Combine(folder, "Nasa.xml"), File.ReadAllText(Path.Combine(standIn.Folder, "Nasa.xml")).Replace("," + standIn.Port + ";", ",1;"));

            // The expected result is 0 even though the start fails, so the failure is only visible
            // in the event log entries.
            Assert.Equal(0, standIn.RunBrinoTix("admin secreto ANCJ", folder));

            // Event log entries are files under the folder's eventlog directory, searched at every
            // depth; any one of them containing the message passes.
            Assert.Contains(Directory.GetFiles(Path.Combine(folder, "eventlog"), "*", SearchOption.AllDirectories).Select(File.ReadAllText),
                entry => entry.Contains(message));
        }

        [Fact]
        public void Fuab_Unattended_SignsInAndWritesTheRecordsMissingFromTheHeader()
        {
            standIn.Sat(1, StandIn.Uuid(1), "<ingreso/>", false, "ingreso", "Clientes", Today.AddDays(-3), null);
            standIn.Sat(2, StandIn.Uuid(2), "<en-erp/>", false, "ingreso", "Clientes", Today.AddDays(-3), null);
            // Record 2 is also put into the gMaestraEnc header with the same date. FUAB therefore
            // treats it as already present and writes only record 1.
            standIn.Exec("INSERT INTO gMaestraEnc (UUID, FechaFacturacion) VALUES (@p0, @p1)", StandIn.Uuid(2), Today.AddDays(-3).ToString("yyyy-MM-dd"));

            // Company 1 and a range from seven days back to today, which holds both records dated
            // three days back.
            Assert.Equal(0, standIn.RunBrinoTix($"admin secreto FUAB 1 {Today.AddDays(-7):yyyy-MM-dd} {Today:yyyy-MM-dd}"));

            string folder = standIn.Company("Comprobantes_Faltantes_ERP", "Clientes", "ingreso");
            Assert.Equal("<ingreso/>", File.ReadAllText(Path.Combine(folder, StandIn.Uuid(1) + ".xml")));
            Assert.False(File.Exists(Path.Combine(folder, StandIn.Uuid(2) + ".xml")));
        }

        [Fact]
        public void ProjectIdParameter_SwitchesTheConnectionsToThatProject()
        {
            var option = new CLS_MenuOptions("FUAB");
            option.ParameterList.AddRange(new[] { "[ProjectId=2]", "1", Today.ToString("yyyy-MM-dd"), Today.ToString("yyyy-MM-dd") });

            // Runs in process with "[ProjectId=2]" as the first parameter, ahead of the option's
            // own parameters.
            option.PerformOption();

            Assert.Equal("Proyecto 2", GLOBAL.CONFIG.ProjectName);
            Assert.Contains("database=eBook2", GLOBAL.CONFIG.SystemConnectionString);
            // After the switch, the book connection has to be the same string as the system
            // connection.
            Assert.Equal(GLOBAL.CONFIG.SystemConnectionString, GLOBAL.CONFIG.CONN_STRING_BOOK);
        }

        [Fact]
        public void Fuaa_SavesTheCompanyTypedIntoTheGridsNewRow_AndNoEmptyRow()
        {
            string configFile = Path.Combine(standIn.Folder, CLS_Comprobantes_BAL.FileConfigTeltanor);
            // Removing the companies file means that the saved file holds only what the test types
            // into the grid.
            File.Delete(configFile);
            using (var form = new xFUC100010())
            {
                form.Show();
                var grid = Field<DataGridView>(form, "EmpresasDataGridView");
                // Typing starts in the grid's new row. Each value goes into the editing control,
                // and the current cell moves right except after the last column.
                grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
                foreach (string text in new[] { StandIn.Rfc, "1", "Facturas", "Facturas" })
                {
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = text;
                    if (grid.CurrentCell.ColumnIndex + 1 < grid.ColumnCount)
                        grid.CurrentCell = grid.CurrentRow.Cells[grid.CurrentCell.ColumnIndex + 1];
                }
                Field<BarButtonItem>(form, "SaveBarButtonItem").PerformClick();
            }
            var saved = new DataSet();
            saved.ReadXml(configFile);
            // Exactly one row has to be saved: the typed company, with no extra empty row from the
            // grid's new-row line.
            Assert.Equal(new object[] { StandIn.Rfc, "1", "Facturas", "Facturas" }, saved.Tables["ImportacionBrinoTix"].Rows.Cast<DataRow>().Single().ItemArray);
            standIn.Sat(1, StandIn.Uuid(1), "<ingreso/>", false, "ingreso", "Clientes", Today, null);

            // Reads the saved companies file, so the output path below follows the values typed
            // into the grid.
            new CLS_Comprobantes_BAL().ProcessDistintXml(Today, Today);

            Assert.True(File.Exists(Path.Combine(standIn.Folder, "Facturas", StandIn.Rfc, "Comprobantes_Faltantes_ERP", "Clientes", "ingreso", StandIn.Uuid(1) + ".xml")));
        }

        /// <summary>
        /// Reads a private instance field by reflection. GetField gives null for a wrong name, and
        /// the call then throws a NullReferenceException.
        /// </summary>
        private static T Field<T>(object form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }
}
