using System;
using System.IO;
using BraviLin;
using BraviLin.BusinessLayer;
using NASA.PROCNASA.BusinessLayer;
using Xunit;

namespace Tests
{
    /// <summary>BraviLin as its scheduler runs it: ExecuteOption with the command line and the settings folder.</summary>
    [Collection("StandIn")]
    public class BraviLinTests
    {
        /// <summary>
        /// Read once when the class loads, so every date a test builds and the dates it later
        /// checks come from the same day.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;
        private readonly StandIn standIn;

        public BraviLinTests(StandIn standIn)
        {
            this.standIn = standIn;
            standIn.Reset();
        }

        private CLS_ServerZeroClient.Response Execute(string args) =>
            (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("1", args, standIn.Folder);

        [Fact]
        public void Fuac_VerifiesTheComplementsOfEachCompany()
        {
            standIn.Sat(1, StandIn.Uuid(1), "<pago/>", true, "pago", "Clientes", Today, Today.AddHours(9));

            CLS_ServerZeroClient.Response response = Execute("admin secreto FUAC [ProjectId=2]");

            Assert.True(response.OK, response.Description);
            Assert.Equal("Obtención de Comprobantes con cambios de estatus realizado correctamente.", response.Description);
            Assert.True(File.Exists(standIn.Company("Complementos_Pago_Cambio_estatus", StandIn.Uuid(1) + ".xml")));
            // Signing in sets GLOBAL.gUsuario as a side effect, and the test checks it here.
            Assert.Equal("admin", NASA.PROCNASA.GLOBAL.gUsuario.Login);
        }

        [Fact]
        public void Fuad_WritesTheRecordsMissingFromTheErpSinceTheGivenDate()
        {
            standIn.Sat(1, StandIn.Uuid(1), "<egreso/>", false, "egreso", "Proveedores", Today.AddDays(-3), null);
            standIn.Sat(2, StandIn.Uuid(2), "<antes/>", false, "egreso", "Proveedores", Today.AddDays(-30), null);
            // With CONFIG cleared, the run has to load the settings itself and cannot reuse
            // settings left by an earlier test.
            NASA.PROCNASA.GLOBAL.CONFIG = null; // the first run in the scheduler's process

            // The cutoff is seven days back. Record 1, three days back, falls after the cutoff and
            // is written. Record 2, thirty days back, falls before it and is not written.
            CLS_ServerZeroClient.Response response = Execute("admin secreto FUAD 0 " + Today.AddDays(-7).ToString("yyyy-MM-dd"));

            Assert.True(response.OK, response.Description);
            Assert.Equal("Proceso finalizado correctamente.", response.Description);
            string folder = standIn.Company("Comprobantes_Faltantes_ERP", "Proveedores", "egreso");
            Assert.Equal("<egreso/>", File.ReadAllText(Path.Combine(folder, StandIn.Uuid(1) + ".xml")));
            Assert.False(File.Exists(Path.Combine(folder, StandIn.Uuid(2) + ".xml")));
        }

        [Fact]
        public void Fuad_WithNoCompaniesFile_FailsAndLeavesTheFileFreeForTheNextRun()
        {
            // The companies file is removed, so reading it fails as an empty XML document. The
            // test then restores the file, and the second run has to succeed with it.
            string configFile = Path.Combine(standIn.Folder, CLS_Comprobantes_BAL.FileConfigTeltanor);
            string companies = File.ReadAllText(configFile);
            File.Delete(configFile);

            // The failure reaches the Description with the names of the methods it passed through
            // as prefixes.
            Assert.Equal("PerformDownloadPDFandXML: GetEmpresas(): Root element is missing.", Execute("admin secreto FUAD 1 1").Description);
            File.WriteAllText(configFile, companies);

            CLS_ServerZeroClient.Response response = Execute("admin secreto FUAD 1 1");
            Assert.True(response.OK, response.Description);
        }

        /// <summary>
        /// Each case fails before any work is done: a wrong password, a missing option, an option
        /// that is not implemented, an unknown option, and a project id that is not in
        /// Projects.sys.
        /// </summary>
        [Theory]
        [InlineData("admin mala FUAC", "El usuario especificado no existe, favor de verificar los datos.")]
        [InlineData("admin secreto", "No se ha especificado la opción a ejecutar")]
        [InlineData("admin secreto CHK", "Proceso no implementado. (En desarrollo...)")]
        [InlineData("admin secreto FUAX", "La opción especificada [FUAX] no existe")]
        [InlineData("admin secreto FUAC [ProjectId=99]", "No fue posible encontrar al proyecto [99] especificado en el Projects.sys")]
        public void Failures_AreResponsesWithTheMessage(string args, string message)
        {
            CLS_ServerZeroClient.Response response = Execute(args);

            Assert.False(response.OK);
            Assert.Equal(message, response.Description);
            // The message also has to appear inside the Campo3 element of the Data XML, not only
            // in the Description.
            Assert.Contains("<Campo3>" + message + "</Campo3>", response.Data);
        }
    }
}
