/*
 * Tests the settings command and FSKRegister, which keep the plugin's settings as an XML string in
 * a parameter of the GS_Register family type and copy them to and from static fields of
 * ParamsForCalc, FSKParams and nested classes. Every test opens settings.json, which has none of
 * the plugin's family types, so loading them goes through a question that Dialogs.Messages
 * answers, by default with agreement and with "Cancel" when asked. Because the static fields
 * outlive a test, their values are captured when each test instance is built and put back in
 * Dispose.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace TaldeNix.Tests
{
    [Collection("host")]
    public class SettingsTests : System.IDisposable
    {
        private readonly HostFixture fx;
        // The settings live in static fields: they are given back after each test.
        private readonly System.Action restore = HostFixture.Keep(typeof(ParamsForCalc), typeof(FSKParams), typeof(ModelProvod.CProvUdlin), typeof(CPSForma.CRPorderAndReserv));
        public SettingsTests(HostFixture fx) { this.fx = fx; }
        public void Dispose() => restore();

        /// <summary>
        /// First throws if no GS_Register type is loaded, so a call that succeeds also proves the
        /// type was loaded.
        /// </summary>
        static string Register(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).First(x => x.Name == "GS_Register").LookupParameter("Register Сonfiguration").AsString();

        [Fact]
        public void SettingsFormSavesIntoRegisterParamsAndBaseIdSchedule()
        {
            var doc = fx.Open("settings.json");
            var texts = new List<string>();
            Dialogs.Answer<Settings>(f =>
            {
                f.tbFloors.Text = "5";
                f.textBoxZapasKorobka.Text = "0.5";
                f.comboBoxMarkCabKvart.Text = "ВВГнг(А)-FRLS";
                f.dataGridView1.Rows[0].Cells[1].Value = "ВРУ";
                Dialogs.Click(f, "buttonOK");
            });
            using (Dialogs.Messages(texts))
                Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbSettings", out _));

            // The project had none of the plugin's families: the user agreed to load them first.
            Assert.Equal(new[] { "Загрузить семейства, параметры и спецификации, необходимые для работы плагина?" }, texts);
            string xml = Register(doc);
            // Each attribute is matched with the spaces around it, so fq="5" can't be matched
            // inside a longer value such as fq="50".
            Assert.StartsWith("<fskdata Ver=\"2.0\"><params ", xml);
            Assert.Contains(" fq=\"5\" ", xml);
            Assert.Contains(" zapk=\"0.5\" ", xml);
            Assert.Contains(" tkvart=\"ВВГнг(А)-FRLS\" ", xml);
            Assert.Equal(5, ParamsForCalc.floorsQty);
            Assert.Equal("ВВГнг(А)-FRLS", ParamsForCalc.cabTipKvart);
            Assert.Equal(0.5, ModelProvod.CProvUdlin.ZapasKorobka);
            var rows = CScheduleUtils.GetBaseIDFromSpec(doc);
            // The "ВРУ" typed into the form grid's first row reaches the base ID schedule's first
            // row, while row 3 keeps its own values.
            Assert.Equal(("Шкаф РП", "ВРУ"), rows[0]);
            Assert.Equal(("Щит квартирный", "ЩК"), rows[3]);
        }

        [Fact]
        public void OkWithAnEmptyFloorsFieldKeepsTheFormOpenAndSavesNothing()
        {
            var doc = fx.Open("settings.json");
            var texts = new List<string>();
            var afterOk = DialogResult.OK;
            Dialogs.Answer<Settings>(f =>
            {
                f.tbFloors.Text = "";
                Dialogs.Click(f, "buttonOK");
                // Read right after the OK click, before Cancel closes the dialog.
                afterOk = f.DialogResult; // None: the dialog stays open
                Dialogs.Click(f, "buttonCancel");
            });
            using (Dialogs.Messages(texts))
                Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbSettings", out _));
            Assert.Equal(DialogResult.None, afterOk);
            Assert.Equal("Количество этажей и лифтов - целые числа", texts.Last());
            // The register type exists, since Register doesn't throw, but its parameter stays
            // empty: the families were loaded, and no settings were saved.
            Assert.Equal("", Register(doc));
        }

        [Fact]
        public void MissingRegisterIsLoadedOnlyWhenTheUserAgrees()
        {
            var doc = fx.Open("settings.json");
            var texts = new List<string>();
            // Refusing the load leaves item null and loads no family types at all.
            using (Dialogs.Messages(texts, "Cancel"))
                Assert.Null(FSKRegister.LoadDataAll_FromRegister(doc).item);
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)));

            // The value set here is reset to "АВ" by the load that follows, since the register it
            // loads is empty.
            FSKParams.TipZUvvod = "ВН";
            using (Dialogs.Messages(texts))
                Assert.Empty(FSKRegister.LoadDataAll_FromRegister(doc).item);
            Assert.Equal("", Register(doc));
            Assert.Equal("АВ", FSKParams.TipZUvvod);
            Assert.Equal("", FSKParams.proizvZaschUstr_AB);
            // Two messages in all, one from each load call.
            Assert.Equal(2, texts.Count);
        }

        [Fact]
        public void RegisterSavedThenLoadedGivesTheSameValues()
        {
            var doc = fx.Open("settings.json");
            using (Dialogs.Messages(new List<string>()))
                FSKRegister.LoadDataAll_FromRegister(doc);
            ParamsForCalc.liftsQty = 4; ParamsForCalc.padenNaprStojakProc = 1.5; ParamsForCalc.sechLight = "3х1,5";
            FSKParams.proizvZaschUstr_DIF = "IEK"; FSKParams.defCosFI_osvMOP = 0.92; CPSForma.CRPorderAndReserv.savedOrder = "1#0";
            FSKParams.defCosFI_kvSchit = 0.9; FSKParams.defCosFI_kvSchitSP = "1"; FSKParams.defCosFI_osvMOPSP = "0";
            FSKRegister.SaveDataParams_IntoFamily(doc);

            // Every field is changed from its saved value, so the load below must bring each one
            // back.
            ParamsForCalc.liftsQty = 0; ParamsForCalc.padenNaprStojakProc = 0; ParamsForCalc.sechLight = "";
            FSKParams.proizvZaschUstr_DIF = ""; FSKParams.defCosFI_osvMOP = 1; CPSForma.CRPorderAndReserv.savedOrder = "";
            FSKParams.defCosFI_kvSchit = 1; FSKParams.defCosFI_kvSchitSP = "0";
            Assert.NotNull(FSKRegister.LoadDataAll_FromRegister(doc).item);
            Assert.Equal(4, ParamsForCalc.liftsQty);
            Assert.Equal(1.5, ParamsForCalc.padenNaprStojakProc);
            Assert.Equal("3х1,5", ParamsForCalc.sechLight);
            Assert.Equal("IEK", FSKParams.proizvZaschUstr_DIF);
            Assert.Equal(0.92, FSKParams.defCosFI_osvMOP);
            Assert.Equal("0", FSKParams.defCosFI_osvMOPSP);
            // The SP flag travels as the sign of the stored power factor.
            Assert.Equal(0.9, FSKParams.defCosFI_kvSchit);
            Assert.Equal("1", FSKParams.defCosFI_kvSchitSP);
            Assert.Equal("1#0", CPSForma.CRPorderAndReserv.savedOrder);
        }

        [Fact]
        public void SavingWithoutTheRegisterTypeLoadsItAndSaves()
        {
            var doc = fx.Open("settings.json");
            ParamsForCalc.floorsQty = 7;
            using (Dialogs.Messages(new List<string>()))
                FSKRegister.SaveDataAll_IntoFamily(doc, null);
            Assert.Contains(" fq=\"7\" ", Register(doc));
        }
    }
}
