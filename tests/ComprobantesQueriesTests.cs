/*
 * Tests the query wrappers of CLS_Comprobantes_BAL against a fixture database that the constructor
 * seeds with seven gMaestraSAT records, one ERP header row and one payment complement. Because the
 * constructor calls Reset before seeding, every test sees only these records, whatever an earlier
 * test inserted. The Column helper turns a result column into sorted strings, so each assertion
 * compares sets of values and ignores row order.
 */
using System;
using System.Data;
using System.Linq;
using BraviLin.BusinessLayer;
using Xunit;

namespace Tests
{
    /// <summary>Each query of CLS_Comprobantes_DAL through the CLS_Comprobantes_BAL wrappers.</summary>
    [Collection("StandIn")]
    public class ComprobantesQueriesTests
    {
        /// <summary>
        /// Midnight of the current day; AddHours(9) and AddHours(10) place the seeded status
        /// changes inside today, while AddDays(-1) places one in yesterday.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;
        private readonly StandIn standIn;
        private readonly CLS_Comprobantes_BAL bal;

        public ComprobantesQueriesTests(StandIn standIn)
        {
            this.standIn = standIn;
            // Reset empties the four data tables and the output folder, so the inserts below are
            // all the data each test starts with.
            standIn.Reset();
            // 1: complement cancelled today; 2: cancelled yesterday; 3: not cancelled; 4: invoice in
            // the ERP header; 5: invoice cancelled today, not in the header; 6: before the range;
            // 7: cancelled today with no XML.
            standIn.Sat(1, StandIn.Uuid(1), "<pago1/>", true, "pago", "Clientes", Today.AddDays(-3), Today.AddHours(9));
            // Same as record 1 but changed yesterday; GetCanceledInvoices(Today) is expected to
            // leave it out.
            standIn.Sat(2, StandIn.Uuid(2), "<pago2/>", true, "pago", "Clientes", Today.AddDays(-3), Today.AddDays(-1));
            // Has a change date of today but CanceladoSAT is 0, so it must not count as cancelled.
            standIn.Sat(3, StandIn.Uuid(3), "<pago3/>", false, "pago", "Clientes", Today.AddDays(-3), Today.AddHours(9));
            standIn.Sat(4, StandIn.Uuid(4), "<factura4/>", false, "ingreso", "Proveedores", Today.AddDays(-5), null);
            standIn.Sat(5, StandIn.Uuid(5), "<factura5/>", true, "ingreso", "Proveedores", Today.AddDays(-5), Today.AddHours(10));
            standIn.Sat(6, StandIn.Uuid(6), "<factura6/>", false, "ingreso", "Proveedores", Today.AddYears(-2), null);
            standIn.Sat(7, StandIn.Uuid(7), "", true, "ingreso", "Proveedores", Today.AddDays(-5), Today.AddHours(10));
            // This header row is what keeps record 4 out of the GetXmlDiference result; the date
            // is passed as a yyyy-MM-dd string because Exec sends every value as text.
            standIn.Exec("INSERT INTO gMaestraEnc (UUID, FechaFacturacion) VALUES (@p0, @p1)", StandIn.Uuid(4), Today.AddDays(-5).ToString("yyyy-MM-dd"));
            // Adds a pago row with NUM_DOC 100 and OperacionIdSAT 1, plus two related rows with
            // OperacionIdSAT 100 for invoices 4 and 5; GetAssociatedXml("1") is expected to reach
            // them through these rows.
            standIn.Pays(100, 1, StandIn.Uuid(4), StandIn.Uuid(5));
            bal = new CLS_Comprobantes_BAL(standIn.Folder);
        }

        /// <summary>
        /// A DBNull cell becomes an empty string here, which is why the test for complement 3
        /// expects a single empty value.
        /// </summary>
        private static string[] Column(DataTable table, string column) =>
            table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).OrderBy(v => v).ToArray();

        [Fact]
        public void CancelledToday_AreThePaymentsAndTheDocumentsWithXml()
        {
            DataTable payments = bal.GetCanceledInvoices(Today);
            Assert.Equal(new[] { StandIn.Uuid(1) }, Column(payments, "UUID"));
            Assert.Equal("CANCELADO", payments.Rows[0]["ESTATUS"]);
            Assert.Equal("<pago1/>", payments.Rows[0]["XML"]);

            DataTable all = bal.GetAllCanceledXml(StandIn.Rfc, Today.AddMonths(-1), Today);
            Assert.Equal(new[] { StandIn.Uuid(1), StandIn.Uuid(5) }, Column(all, "UUID"));
            Assert.Equal(new[] { "Clientes", "Proveedores" }, Column(all, "ORIGEN"));
        }

        [Fact]
        public void RelatedDocuments_AreTheInvoicesThatTheComplementPays()
        {
            Assert.Equal(new[] { StandIn.Uuid(4), StandIn.Uuid(5) }, Column(bal.GetAssociatedXml("1"), "IdDocumentoSAT"));
            // Complement 3 pays nothing, yet the query is expected to return one row whose related
            // UUID is null.
            Assert.Equal(new[] { "" }, Column(bal.GetAssociatedXml("3"), "IdDocumentoSAT"));

            Assert.Equal(new[] { "VIGENTE" }, Column(bal.GetAssociatedXmlStatus(StandIn.Uuid(4)), "ESTATUS"));
            Assert.Equal(new[] { "CANCELADO" }, Column(bal.GetAssociatedXmlStatus(StandIn.Uuid(5)), "ESTATUS"));
            // A UUID with no gMaestraSAT record gives an empty table rather than a row.
            Assert.Empty(bal.GetAssociatedXmlStatus(StandIn.Uuid(99)).Rows);
        }

        [Fact]
        public void MissingFromTheErp_AreTheRecordsInTheRangeNotInTheHeader()
        {
            DataTable missing = bal.GetXmlDiference(Today.AddMonths(-1), Today, StandIn.Rfc);
            // Record 4 drops out through the header row and record 6 through the two-year-old
            // date.
            Assert.Equal(new[] { "1", "2", "3", "5" }, Column(missing, "Num_doc"));

            // The document number is passed as a string together with the company RFC.
            DataTable xml = bal.GetXml("5", StandIn.Rfc);
            Assert.Single(xml.Rows);
            Assert.Equal("<factura5/>", xml.Rows[0]["XmlSAT"]);
            Assert.Equal("ingreso", xml.Rows[0]["TipoDocumento"]);
            Assert.Equal("Proveedores", xml.Rows[0]["ORIGEN"]);
        }
    }
}
