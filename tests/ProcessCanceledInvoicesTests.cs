/*
 * Tests ProcessCanceledInvoices, which, going by these assertions, returns one row per invoice
 * related to a payment complement whose status changed today, and writes the complement XML plus
 * UUID list files under the company output folder. Each constructor calls Reset, so every test
 * seeds only the records it needs. The three cases cover two related invoices, no related invoices
 * and no change today.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BraviLin.BusinessLayer;
using Xunit;

namespace Tests
{
    /// <summary>The verification of payment complements with a status change (option FUAC).</summary>
    [Collection("StandIn")]
    public class ProcessCanceledInvoicesTests
    {
        private static readonly DateTime Today = DateTime.Today;
        private readonly StandIn standIn;

        public ProcessCanceledInvoicesTests(StandIn standIn)
        {
            this.standIn = standIn;
            standIn.Reset();
        }

        [Fact]
        public void ComplementCancelledToday_GivesARowPerRelatedInvoice_AndItsFiles()
        {
            // The complement is cancelled at 09:00 today, which puts it in the set that is
            // processed.
            standIn.Sat(1, StandIn.Uuid(1), "<pago/>", true, "pago", "Clientes", Today, Today.AddHours(9));
            standIn.Sat(2, StandIn.Uuid(2), "<f2/>", false, "ingreso", "Clientes", Today.AddDays(-9), null);
            standIn.Sat(3, StandIn.Uuid(3), "<f3/>", true, "ingreso", "Clientes", Today.AddDays(-9), Today.AddHours(9));
            // Relates invoices 2 (current) and 3 (cancelled) to complement 1 through payment
            // operation 100.
            standIn.Pays(100, 1, StandIn.Uuid(2), StandIn.Uuid(3));

            DataTable rows = new CLS_Comprobantes_BAL(standIn.Folder).ProcessCanceledInvoices();

            // Rows are joined as "uuid status" strings and sorted, so the check ignores row order.
            Assert.Equal(new[] { StandIn.Uuid(2) + " VIGENTE", StandIn.Uuid(3) + " CANCELADO" },
                rows.Rows.Cast<DataRow>().Select(r => r["UUID FACTURA"] + " " + r["ESTATUS_FAC"]).OrderBy(r => r));
            // Every row repeats the complement UUID, its CANCELADO status and the company RFC.
            Assert.All(rows.Rows.Cast<DataRow>(), r => Assert.Equal(StandIn.Uuid(1) + " CANCELADO " + StandIn.Rfc, r["UUID COMPLEMENTO"] + " " + r["ESTATUS_COMP"] + " " + r["RFC"]));
            // The list file names carry the run date as yyyyMMdd.
            string day = DateTime.Now.ToString("yyyyMMdd");
            Assert.Equal("<pago/>", File.ReadAllText(standIn.Company("Complementos_Pago_Cambio_estatus", StandIn.Uuid(1) + ".xml")));
            Assert.Contains(StandIn.Uuid(1) + "|CANCELADO", File.ReadAllLines(standIn.Company("Complementos_Pago_Cambio_estatus", "ListaUUIDImportados_" + day + ".txt")));
            // Related list lines have the form complement|status|invoice|status.
            Assert.Contains(StandIn.Uuid(1) + "|CANCELADO|" + StandIn.Uuid(3) + "|CANCELADO", File.ReadAllLines(standIn.Company("Complementos_Pago_Cambio_estatus", "ListaUUIDRelacionados_" + day + ".txt")));
            // The cumulative file in Complementos_Pago is expected to hold exactly three lines
            // after this run.
            Assert.Equal(3, File.ReadAllLines(standIn.Company("Complementos_Pago", "ListaUUIDRelacionados_Historico.txt")).Length);
        }

        [Fact]
        public void ComplementWithNoRelatedDocuments_GivesOneRow()
        {
            standIn.Sat(1, StandIn.Uuid(1), "<pago/>", true, "pago", "Clientes", Today, Today.AddHours(9));

            DataTable rows = new CLS_Comprobantes_BAL(standIn.Folder).ProcessCanceledInvoices();

            Assert.Single(rows.Rows);
            Assert.Equal(StandIn.Uuid(1), rows.Rows[0]["UUID COMPLEMENTO"]);
            // With no related documents, the single row keeps the invoice UUID column null.
            Assert.Equal(DBNull.Value, rows.Rows[0]["UUID FACTURA"]);
        }

        [Fact]
        public void NothingCancelledToday_GivesAnEmptyTable()
        {
            // Changed yesterday, so nothing qualifies and no rows come back.
            standIn.Sat(1, StandIn.Uuid(1), "<pago/>", true, "pago", "Clientes", Today.AddDays(-2), Today.AddDays(-1));

            Assert.Empty(new CLS_Comprobantes_BAL(standIn.Folder).ProcessCanceledInvoices().Rows);
        }
    }
}
