/*
 * Runs as a Revit external application and, at startup, prepares the add-in and builds its TELRARO
 * ribbon tab. OnStartup keeps the controlled application and its release in static fields, sets up
 * assembly paths, loads two login-state icons, and builds the ribbon through CreateRibbon. It then
 * subscribes to view activation, fills the colour table, starts authentication and creates the
 * parameter map. CreateRibbon keeps panels and buttons in static fields, and
 * SwitchRibbonPanelsVisible shows or hides three panels together. CustomPanelLogo builds a logo
 * panel that is placed at the left of the tab. The paths must be set up before the ribbon is
 * built, and the ribbon must exist before authentication starts.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using TaldeNix.Forms;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Drawing.Color;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Binding = System.Windows.Data.Binding;
using Cursor = System.Windows.Input.Cursor;
using Image = System.Windows.Controls.Image;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;

namespace TaldeNix
{
    /// <summary>
    /// Revit makes one instance of this class when the add-in loads, calls OnStartup once during
    /// session start, and calls OnShutdown when the session closes.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class App : IExternalApplication
    {
        /// <summary>
        /// Null until OnStartup runs, and then the single running instance, so static code can
        /// reach it without being passed a reference.
        /// </summary>
        public static App thisApp = null;
        /// <summary>
        /// Relative pack URI resolved against the telraro assembly's embedded WPF resources; every
        /// ribbon image name below is appended to it.
        /// </summary>
        public static string _resourcesPath_ribbon = "/telraro;component/Images/Ribbon/";

        public static RibbonPanel roomRibbonPanel = null;
        /// <summary>
        /// Filled by CreateRibbon, and null if creating the panel threw, so any code that shows
        /// this panel has to check for null first.
        /// </summary>
        public static RibbonPanel deltrRibbonPanel = null;
        /// <summary>
        /// Filled by CreateRibbon like deltrRibbonPanel. It starts hidden, and each button on it
        /// also starts hidden.
        /// </summary>
        public static RibbonPanel ribPanelTraceLotki = null;
        public static List<PushButton> roomPanelButtons = new List<PushButton>();
        /// <summary>
        /// Static handles to ribbon buttons whose visibility or icon must be reachable after
        /// CreateRibbon has returned, because Revit gives no direct lookup back from a command to
        /// its button.
        /// </summary>
        public class RibPushButtons
        {
            public static PushButton pb1ProvInLotok, pb1TrMod, pb1TrDlg, pb1SetCables, pb1OK, pb1Cancel, pb1NoColor, pb1Filter, pbRoom, pbManualTrace, pbDelTr,
                pbShema, pbShowTrace, pbCabG, pbShemaWireRevit, pbShemaWireManual, pbShemaWire2Model, pbShemaPower, pbShemaCalc, pbAuth;
            public static SplitButton sbRoomPanel;
        }

        public static string curVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        public static List<ElementId> ids;
        public static string mainStructReg;
        public static int mainStructSaveAll;
        public static List<MyELSE> mainStructMyELSEs;
        /// <summary>
        /// Set in OnStartup before CreateRibbon, which creates every tab and panel through it, so
        /// CreateRibbon cannot be called earlier.
        /// </summary>
        public static UIControlledApplication UICApplication;
        public static RibbonPanel ribPanelStruct, ribPanelPrincShema, ribPanelDraw, ribPanelOther;
        /// <summary>
        /// Holds one of "2019", "2020", "2021" or "2022", or "" for any other release, as returned
        /// by GetRevitVersion.
        /// </summary>
        public static string RevitVersion;
        public static BitmapImage ActiveLargeImageUserLogged;
        public static BitmapImage ActiveLargeImageUserNotLogged;

        /// <summary>
        /// Each step runs in order and nothing is caught here, so an exception in an earlier step
        /// stops every later one, including the ribbon, the view handler and authentication.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            // Set first, so thisApp is already available to anything that the later startup steps
            // call.
            thisApp = this;

            UICApplication = application;
            // Yields "" for any Revit release other than 2019 to 2022, so the path setup receives
            // an empty version there.
            RevitVersion = GetRevitVersion(application);
            // Must run before CreateRibbon, because every PushButtonData below takes
            // FSKPaths.thisAssemblyPathAndName as its assembly path.
            FSKPaths.FSKPathsIni(RevitVersion); // https://help.autodesk.com/view/RVT/2021/ENU/?guid=GUID-D6457F81-3AE9-4955-9B47-BC1A6E0E32EF

            // Both icons are kept statically so the auth button's LargeImage can be swapped
            // between logged-in and not-logged-in states after startup.
            Uri resource = new Uri(_resourcesPath_ribbon + "auth2.png", UriKind.RelativeOrAbsolute);
            // Pack URIs are resolved against the assembly's embedded WPF resources, so these icons
            // need no file on disk.
            ActiveLargeImageUserLogged = new BitmapImage(resource);
            // auth1.png is also the icon that CreateRibbon gives the login button, so the
            // not-logged-in image is the button's starting face.
            resource = new Uri(_resourcesPath_ribbon + "auth1.png", UriKind.RelativeOrAbsolute);
            ActiveLargeImageUserNotLogged = new BitmapImage(resource);

            // Builds the tab, its panels, the logo panel, and the button handles stored in
            // RibPushButtons.
            CreateRibbon();

            // Subscribed only after the ribbon exists, so the handler fires on each view
            // activation of the session with the panels already built.
            application.ViewActivated += new EventHandler<ViewActivatedEventArgs>(SettingProject.OnViewActivated);
            // Ten (stronger, lighter) pairs of the same hue, e.g. (255,155,155) with
            // (255,217,217).
            PSHelper.levColors = new List<(Color, Color)>
            {
                new (Color.FromArgb(255,155,155), Color.FromArgb(255,217,217)),
                new (Color.FromArgb(176,176,249), Color.FromArgb(228, 228, 253)),
                new (Color.FromArgb(98,255,137), Color.FromArgb(198,255,213)),
                new (Color.FromArgb(255,125,255), Color.FromArgb(255,198,255)),
                new (Color.FromArgb(255,155,55), Color.FromArgb(255,216,176)),
                new (Color.FromArgb(158,170,46), Color.FromArgb(189,193,160)),
                new (Color.FromArgb(156,183,212), Color.FromArgb(205,219, 232)),
                new (Color.FromArgb(84,175,254), Color.FromArgb(156,208,255)),
                new (Color.FromArgb(231,128,201), Color.FromArgb(243,191,229)),
                new (Color.FromArgb(183,120,89), Color.FromArgb(217,188,172))
            };

            // Runs after CreateRibbon, so RibPushButtons.pbAuth already exists when login state is
            // set up.
            CAuthKeycloak.IniAuth();

            // Created last in startup, after the paths, the ribbon and authentication are in
            // place.
            CParamsMap.parmap = new CParamsMap();

            // Reports success even when a panel or the logo could not be created inside
            // CreateRibbon, because those failures are caught there.
            return Result.Succeeded;
        }
        /// <summary>
        /// Detaches nothing and clears no static state; it only reports success.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
        /// <summary>
        /// Panels appear on the tab in the order they are created: schematic, drawing, other,
        /// delete-trace, tray-trace and task. The logo panel is then inserted in front of them.
        /// </summary>
        public static void CreateRibbon()
        {
            // The same name is used to find the tab in the AdWindows ribbon at the end of this
            // method.
            string tabName = "TELRARO";
            // CreateRibbonTab throws when a tab with this name already exists, so the exception is
            // swallowed and the existing tab is reused.
            try { UICApplication.CreateRibbonTab(tabName); } catch (Exception ex) { }
            // A single try wraps all three panels, so if one creation throws, the panels after it
            // are not created.
            try
            {
                ribPanelPrincShema = UICApplication.CreateRibbonPanel(tabName, "Принципиальная схема и расчет");
                ribPanelDraw = UICApplication.CreateRibbonPanel(tabName, "Построения и подбор сечений");
                ribPanelOther = UICApplication.CreateRibbonPanel(tabName, "Дополнительно");
            }
            catch (Exception ex) { }
            // Reused scratch variables for each simple button below.
            PushButtonData pbD = null;
            PushButton pb = null;

            // Uses the same command class as the visible test button further down, but has its own
            // internal name, since button names must be unique within a panel.
            pbD = new PushButtonData("test11", "Тест", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbTest___");
            pb = ribPanelPrincShema.AddItem(pbD) as PushButton;
            // Kept on the panel but always hidden; the visible test button is added further down.
            pb.Visible = false;

            // The arguments are the internal name, the label ("\n" splits it over two lines), the
            // assembly path, and the full name of the command class that Revit creates when the
            // button is clicked.
            pbD = new PushButtonData("rensalor_forma", "Принципиальная\nсхема", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbPSForma");
            PushButton pbPSForma = ribPanelPrincShema.AddItem(pbD) as PushButton;
            // The file name is appended to _resourcesPath_ribbon, so a renamed image breaks only
            // its own button's icon.
            Uri uri2 = new Uri(_resourcesPath_ribbon + "2_Построить схему2.png", UriKind.RelativeOrAbsolute);
            BitmapImage image_tab2 = new BitmapImage(uri2);
            pbPSForma.LargeImage = image_tab2;
            pbPSForma.ToolTip = "Форма для задания параметров и проведения расчетов";

            // Added without a tooltip, unlike its neighbours.
            pbD = new PushButtonData("rensalor_forma2", "Однолинейные\nсхемы", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbOneLineShema");
            PushButton pbOneLineForma = ribPanelPrincShema.AddItem(pbD) as PushButton;
            uri2 = new Uri(_resourcesPath_ribbon + "Однолинейная схема.png", UriKind.RelativeOrAbsolute);
            image_tab2 = new BitmapImage(uri2);
            pbOneLineForma.LargeImage = image_tab2;

            pbD = new PushButtonData("rensalor_ShemaMarkInModel", "Выделить\nв модели", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbShemaMarkInModel");
            PushButton pbShemaMarkInModel = ribPanelPrincShema.AddItem(pbD) as PushButton;
            uri2 = new Uri(_resourcesPath_ribbon + "4_Показать в модели2.png", UriKind.RelativeOrAbsolute);
            image_tab2 = new BitmapImage(uri2);
            pbShemaMarkInModel.LargeImage = image_tab2;
            pbShemaMarkInModel.ToolTip = "Подсветка на виде элементов, выбранных на принципиальной схеме";

            // Groups three trace commands under one split button on the drawing panel. The first
            // button added becomes the face of the split button.
            SplitButtonData sbD = new SplitButtonData("rensalor_traces", "splitgroup1");
            SplitButton sb = ribPanelDraw.AddItem(sbD) as SplitButton;
            PushButtonData pbDsb = new PushButtonData("rensalor_trace_list", "Построение трасс", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbListTraces");
            PushButton pbsb = sb.AddPushButton(pbDsb);
            pbsb.LargeImage = new BitmapImage(new Uri(_resourcesPath_ribbon + "11_Кабельный журнал.png", UriKind.RelativeOrAbsolute));
            PushButtonData pbDsb2 = new PushButtonData("rensalor_trace_mop", "Указать в модели", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbRazvodkaEtag");
            PushButton pbsb2 = sb.AddPushButton(pbDsb2);
            pbsb2.LargeImage = new BitmapImage(new Uri(_resourcesPath_ribbon + "трассы мопов 16х16.png", UriKind.RelativeOrAbsolute));
            PushButtonData pbDsb3 = new PushButtonData("rensalor_trace_shema", "Указать на схеме", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbProvs4ShemaPanel");
            PushButton pbsb22 = sb.AddPushButton(pbDsb3);
            pbsb22.LargeImage = new BitmapImage(new Uri(_resourcesPath_ribbon + "трассы по схеме 16х16.png", UriKind.RelativeOrAbsolute));
            // With synchronisation off, the split button keeps its first item as the face instead
            // of switching to the last one used.
            sb.IsSynchronizedWithCurrentItem = false;

            // Kept in RibPushButtons, unlike the other buttons on this panel, so its state can be
            // changed after startup.
            pbD = new PushButtonData("rensalor_lotok", "Сечение\nпо лотку", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbLotok");
            RibPushButtons.pb1ProvInLotok = ribPanelOther.AddItem(pbD) as PushButton;
            uri2 = new Uri(_resourcesPath_ribbon + "8_Провода в лотке.png", UriKind.RelativeOrAbsolute);
            image_tab2 = new BitmapImage(uri2);
            RibPushButtons.pb1ProvInLotok.LargeImage = image_tab2;
            RibPushButtons.pb1ProvInLotok.ToolTip = "Вывод информации по наполнению кабельного лотка";

            // Resets the colour highlighting of all elements through the rbColorReset command.
            PushButtonData stopMarkAll = new PushButtonData("stopMarkAll", "Отменить\nвыделения", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbColorReset");
            PushButton pbstopMarkAll = ribPanelOther.AddItem(stopMarkAll) as PushButton;
            pbstopMarkAll.LargeImage = new BitmapImage(new Uri(_resourcesPath_ribbon + "7_Отменить подкраску.png", UriKind.RelativeOrAbsolute));
            pbstopMarkAll.ToolTip = "Отменить подкраску всех элементов";

            PushButtonData pbDsh2 = new PushButtonData("rensalor_trace_show2", "Выделить\nтрассу", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbShowTrace");
            PushButton pbsh2 = ribPanelOther.AddItem(pbDsh2) as PushButton;
            pbsh2.LargeImage = new BitmapImage(new Uri(_resourcesPath_ribbon + "9_Показать трассу.png", UriKind.RelativeOrAbsolute));
            pbsh2.ToolTip = "Подсветка всех проводов, а также начального и конечного элементов трассы для выбранного провода";

            // Also kept statically. It starts the delete-trace flow whose OK and Cancel buttons
            // sit on deltrRibbonPanel.
            pbD = new PushButtonData("rensalor_delTrPanel", "Удалить\nтрассы", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbDelTrace");
            RibPushButtons.pbDelTr = ribPanelOther.AddItem(pbD) as PushButton;
            uri2 = new Uri(_resourcesPath_ribbon + "10_Удалить трассу.png", UriKind.RelativeOrAbsolute);
            image_tab2 = new BitmapImage(uri2);
            RibPushButtons.pbDelTr.LargeImage = image_tab2;
            RibPushButtons.pbDelTr.ToolTip = "Удаление участка трассы, соответствующего выбранному проводу или элементу";

            // Opens the settings command, the last button on the "other" panel.
            pbD = new PushButtonData("rensalor_settings", "Настройки", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbSettings");
            PushButton pbSettings = ribPanelOther.AddItem(pbD) as PushButton;
            uri2 = new Uri(_resourcesPath_ribbon + "13_Параметры.png", UriKind.RelativeOrAbsolute);
            image_tab2 = new BitmapImage(uri2);
            pbSettings.LargeImage = image_tab2;
            pbSettings.ToolTip = "Редактирование настроек плагина";

            #region Панель удаления трасс
            // If creation throws, deltrRibbonPanel keeps its earlier value, which is null at first
            // startup, and the block below is skipped.
            try { deltrRibbonPanel = UICApplication.CreateRibbonPanel(tabName, "Удаление трассы"); }
            catch (Exception ex) { }
            if (deltrRibbonPanel != null)
            {
                // Hidden at startup; the delete-trace OK and Cancel buttons appear only while that
                // mode is active.
                deltrRibbonPanel.Visible = false;
                // rbDelTrOK confirms the deletion and rbDelTrCancel abandons it. They share the
                // ok.png and cancel.png icons with the tray-trace panel.
                pbD = new PushButtonData("rensalor_del", "Удалить", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbDelTrOK");
                pb = deltrRibbonPanel.AddItem(pbD) as PushButton;
                uri2 = new Uri(_resourcesPath_ribbon + "ok.png", UriKind.RelativeOrAbsolute);
                image_tab2 = new BitmapImage(uri2);
                pb.LargeImage = image_tab2;
                pbD = new PushButtonData("rensalor_delcancel", "Отмена", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbDelTrCancel");
                pb = deltrRibbonPanel.AddItem(pbD) as PushButton;
                uri2 = new Uri(_resourcesPath_ribbon + "cancel.png", UriKind.RelativeOrAbsolute);
                image_tab2 = new BitmapImage(uri2);
                pb.LargeImage = image_tab2;
            }
            #endregion

            // Placed after the delete-trace panel in the code but added to the schematic panel, so
            // it appears after the schematic buttons.
            pbD = new PushButtonData("rensalor_test", "test", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbTest___");
            PushButton pbTest = ribPanelPrincShema.AddItem(pbD) as PushButton;
            uri2 = new Uri(_resourcesPath_ribbon + "ok.png", UriKind.RelativeOrAbsolute);
            image_tab2 = new BitmapImage(uri2);
            pbTest.LargeImage = image_tab2;
            // The test button shows only on machines where this marker file exists.
            pbTest.Visible = File.Exists(@"C:\Work\for_test_in_revit.txt");

            #region Панель проведения трасс через лотки
            // Handled the same way as the delete-trace panel: a creation failure leaves the field
            // as it was and skips the buttons.
            try { ribPanelTraceLotki = UICApplication.CreateRibbonPanel(tabName, "Трасса через лотки"); }
            catch (Exception ex) { }
            if (ribPanelTraceLotki != null)
            {
                // The whole tray-trace panel and each of its buttons start hidden, so the panel
                // and the individual buttons have to be made visible separately.
                ribPanelTraceLotki.Visible = false;
                // Each tray-trace command is stored in RibPushButtons and hidden, so it has to be
                // shown explicitly together with the panel.
                pbD = new PushButtonData("rensalor1", "Элементы\nмодели", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbTraceModel");
                RibPushButtons.pb1TrMod = ribPanelTraceLotki.AddItem(pbD) as PushButton;
                uri2 = new Uri(_resourcesPath_ribbon + "tr_mod2.png", UriKind.RelativeOrAbsolute);
                image_tab2 = new BitmapImage(uri2);
                RibPushButtons.pb1TrMod.LargeImage = image_tab2;
                RibPushButtons.pb1TrMod.Visible = false;

                pbD = new PushButtonData("rensalor2", "Щиты\nв диалоге", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbTraceDlg");
                RibPushButtons.pb1TrDlg = ribPanelTraceLotki.AddItem(pbD) as PushButton;
                uri2 = new Uri(_resourcesPath_ribbon + "tr_dlg3.png", UriKind.RelativeOrAbsolute);
                image_tab2 = new BitmapImage(uri2);
                RibPushButtons.pb1TrDlg.LargeImage = image_tab2;
                RibPushButtons.pb1TrDlg.Visible = false;

                pbD = new PushButtonData("rensalor3", "Задать\nлотки", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbSetCableTrays");
                RibPushButtons.pb1SetCables = ribPanelTraceLotki.AddItem(pbD) as PushButton;
                uri2 = new Uri(_resourcesPath_ribbon + "new_trays.png", UriKind.RelativeOrAbsolute);
                image_tab2 = new BitmapImage(uri2);
                RibPushButtons.pb1SetCables.LargeImage = image_tab2;
                RibPushButtons.pb1SetCables.Visible = false;

                // rbOK_TraceWithLotki runs the tray trace and rbCancel_TraceWithLotki leaves the
                // mode; they close the sequence of buttons on this panel.
                pbD = new PushButtonData("rensalor4", "Выполнить", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbOK_TraceWithLotki");
                RibPushButtons.pb1OK = ribPanelTraceLotki.AddItem(pbD) as PushButton;
                uri2 = new Uri(_resourcesPath_ribbon + "ok.png", UriKind.RelativeOrAbsolute);
                image_tab2 = new BitmapImage(uri2);
                RibPushButtons.pb1OK.LargeImage = image_tab2;
                RibPushButtons.pb1OK.Visible = false;

                pbD = new PushButtonData("rensalor5", "Выход", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbCancel_TraceWithLotki");
                RibPushButtons.pb1Cancel = ribPanelTraceLotki.AddItem(pbD) as PushButton;
                uri2 = new Uri(_resourcesPath_ribbon + "cancel.png", UriKind.RelativeOrAbsolute);
                image_tab2 = new BitmapImage(uri2);
                RibPushButtons.pb1Cancel.LargeImage = image_tab2;
                RibPushButtons.pb1Cancel.Visible = false;
            }
            #endregion

            #region Панель с задачами приложения TELRARO
            // Starts as null, so if creating the panel throws, the later AddItem calls have no
            // panel to use.
            RibbonPanel ribPanelTask = null;
            // Created with "_" as the title and then cleared to "" below.
            try { ribPanelTask = UICApplication.CreateRibbonPanel(tabName, "_"); }
            catch (Exception ex) { }
            // A panel cannot be created with an empty title, so the placeholder title is cleared
            // after creation to show no title.
            ribPanelTask.Title = "";

            #region Справка и Обратная связь
            // Holds help, feedback and about. Only the help entry gets an image.
            SplitButtonData t1pdb = new SplitButtonData("rensalor_help_split", "Справка");
            SplitButton pbSplitButtonSprav = ribPanelTask.AddItem(t1pdb) as SplitButton;

            PushButtonData pbsb6 = new PushButtonData("rensalor_help", "Справка", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbHelp");
            PushButton pbHelp = pbSplitButtonSprav.AddPushButton(pbsb6);
            pbHelp.LargeImage = new BitmapImage(new Uri(_resourcesPath_ribbon + "12_Справка3.png", UriKind.RelativeOrAbsolute));
            pbHelp.ToolTip = "Пользовательская инструкция";

            PushButtonData pbDsh6 = new PushButtonData("rensalor_feedback", "Обратная связь", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbFeedback");
            PushButton pbsh6 = pbSplitButtonSprav.AddPushButton(pbDsh6);

            // Separates "about" from the help and feedback entries in the drop-down.
            pbSplitButtonSprav.AddSeparator();

            PushButtonData pbsb65 = new PushButtonData("rensalor_about", "О программе", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbAbout");
            PushButton pbsb60 = pbSplitButtonSprav.AddPushButton(pbsb65);

            // Keeps "Справка" as the face of the split button whichever item was last clicked.
            pbSplitButtonSprav.IsSynchronizedWithCurrentItem = false;
            #endregion

            #region Авторизация
            // The login and logout commands share one split button on the untitled task panel.
            SplitButtonData authSplitter = new SplitButtonData("auth", "Авторизация");
            var authButtons = ribPanelTask.AddItem(authSplitter) as SplitButton;

            PushButtonData authButton = new PushButtonData("login", "Авторизация", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbAuth");
            // Stored so that the login-state icons loaded in OnStartup can be swapped onto this
            // button later.
            RibPushButtons.pbAuth = authButtons.AddPushButton(authButton);
            var image_tabAuth = new Uri(_resourcesPath_ribbon + "auth1.png", UriKind.RelativeOrAbsolute);
            BitmapImage bitmimg_tabAuth = new BitmapImage(image_tabAuth);
            RibPushButtons.pbAuth.LargeImage = bitmimg_tabAuth;

            // The logout entry has no image and shows only in the drop-down, because the login
            // button stays as the face.
            PushButtonData deauthButton = new PushButtonData("logout", "Logout", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbLogout");
            var deauthRibButton = authButtons.AddPushButton(deauthButton);
            // Keeps the login button as the face, so its icon can show login state.
            authButtons.IsSynchronizedWithCurrentItem = false;
            #endregion

            bool found = true;
            // Tabs created through the Revit API show up in the AdWindows ribbon with the tab name
            // as their Id, which is how the TELRARO tab is found here.
            foreach (RibbonTab tab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                // Matches every tab whose Id equals tabName. The logo is inserted once for each
                // match.
                if (tab.Id == tabName)
                {
                    try
                    {
                        // CustomPanelLogo returns null rather than throwing when the logo resource
                        // cannot be loaded.
                        Autodesk.Windows.RibbonPanel p = CustomPanelLogo();
                        // Inserted at index 0 so the logo panel sits to the left of every panel
                        // created above.
                        tab.Panels.Insert(0, p);
                    }
                    catch (Exception ex)
                    {
                        // Errors while building or inserting the logo panel are shown to the user,
                        // and the loop then continues.
                        MessageBox.Show("CustomPanelLogo error: " + ex.Message);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds an AdWindows panel with no title, whose background brush is the embedded logo and
        /// whose only content is one row holding an empty label sized to panelWidth.
        /// </summary>
        internal static Autodesk.Windows.RibbonPanel CustomPanelLogo()
        {
            string panelTitle = "";
            // One width value drives the panel resize priorities, the label, the row and the combo
            // together.
            int panelWidth = 164;
            // Id "id_name" identifies this panel inside the tab's panel collection.
            RibbonPanelSource panelSource = new RibbonPanelSource
            {
                Title = panelTitle,
                Id = "id_name",
                IsSlideOutPanelVisible = false,
                Description = null,
                DialogLauncher = null,
                UID = null,
                Tag = null,
                Name = null
            };
            RibbonSubPanelSource row1Source = new RibbonSubPanelSource { Description = null, Id = "row1_shr", Name = null, Tag = null, UID = null };
            RibbonSubPanelSource row2Source = new RibbonSubPanelSource { Description = null, Id = "row2_shr", Name = null, Tag = null, UID = null };
            // Only row3Source is attached to a row that reaches the panel.
            RibbonSubPanelSource row3Source = new RibbonSubPanelSource { Description = null, Id = "row3_shr", Name = null, Tag = null, UID = null };

            ImageSource logoImage;
            try
            {
                // The logo is read from the manifest resource stream, which is not the WPF
                // pack-URI resources used for the ribbon icons.
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The manifest resource name is the default namespace plus the folder path, so
                // moving or renaming the image or the namespace makes this lookup fail and the
                // method returns null.
                Stream logoStream = assembly.GetManifestResourceStream("TaldeNix.Images.telraro2.png");
                // BitmapFrame.Create decodes the PNG from the stream into an ImageSource that the
                // brush can use.
                logoImage = BitmapFrame.Create(logoStream);
            }
            catch
            {
                // Any failure to load the logo gives a null panel instead of an exception.
                return null;
            }

            // As a background brush the logo fills the panel area without a separate image
            // control.
            ImageBrush logoBrush = new ImageBrush();
            logoBrush.ImageSource = logoImage;
            logoBrush.AlignmentX = AlignmentX.Left;
            logoBrush.AlignmentY = AlignmentY.Top;
            logoBrush.Stretch = Stretch.None;
            // With Stretch.None and top-left alignment the logo is drawn at its natural size from
            // the corner.
            logoBrush.TileMode = TileMode.FlipXY;

            // The panel is built visible and enabled, with the logo brush as its custom
            // background.
            Autodesk.Windows.RibbonPanel panel = new Autodesk.Windows.RibbonPanel
            {
                Source = panelSource,
                IsVisible = true,
                IsEnabled = true,
                CustomPanelBackground = logoBrush,
                ResizeItemWidthPriority = panelWidth,
                ChangeImageSizePriority = panelWidth,
                ResizeStyle = (RibbonResizeStyles)10
            };

            // Only the row with the empty label is added to the panel, so the 16-unit height and
            // 164 width set the panel's size around the background logo.
            RibbonRowPanel rowPanel = new RibbonRowPanel
            {
                Height = 16d,
                Id = "pRow3",
                IsEnabled = true,
                IsVisible = true,
                Source = row3Source
            };

            // An empty label of width panelWidth gives the row its width, since the row has no
            // other visible content.
            RibbonLabel label = new RibbonLabel
            {
                ShowText = true,
                Text = "",
                Width = panelWidth,
                MinWidth = panelWidth
            };

            RibbonCombo languageCombo = new RibbonCombo
            {
                ShowText = false,
                Text = "",
                IsToolTipEnabled = false,
                ShowToolTipOnDisabled = false,
                ToolTip = "Язык",
                IsEnabled = true,
                ResizableBoxWidth = panelWidth,
                Size = Autodesk.Windows.RibbonItemSize.Large,
                Width = panelWidth,
                IsVisible = true,
                MinWidth = panelWidth,
                ResizeStyle = 0
            };

            // Only one language is offered; Current is set to that entry, so the combo always
            // shows "Russian".
            string[] languages = new string[] { "Russian" };
            Binding itemsBinding = new Binding();
            itemsBinding.Source = languages;
            languageCombo.ShowImage = false;
            languageCombo.ItemsSourceBinding = itemsBinding;
            Binding textBinding = new Binding();
            // Path "." binds each item's text to the string itself.
            textBinding.Path = new PropertyPath(".");
            languageCombo.ItemTemplateTextBinding = textBinding;
            languageCombo.Current = languages[0];

            // The row is set to the same width as the label, then the label goes into the row and
            // the row into the panel, so the panel's size comes from this one row.
            rowPanel.Width = panelWidth;
            rowPanel.Source.Items.Add(label);
            panel.Source.Items.Add(rowPanel);
            return panel;
        }

        /// <summary>
        /// Assigns one comparison result to all three panels, so they are never left partly shown.
        /// </summary>
        public static void SwitchRibbonPanelsVisible(int ribbonView)
        {
            // ribbonView 1 shows the three main panels; any other value hides all three together.
            ribPanelDraw.Visible =
                ribPanelPrincShema.Visible =
                ribPanelOther.Visible = (ribbonView == 1);
        }
        /////////////////////////////////////////////////////////////////////
        public class DMUpdater : IUpdater
        {
            /// <summary>
            /// Static, so one switch covers every DMUpdater instance. Execute checks it before
            /// doing any work.
            /// </summary>
            public static bool m_updateActive = false;
            /// <summary>
            /// Built once in the constructor and returned unchanged by GetUpdaterId.
            /// </summary>
            private UpdaterId m_updaterId = null;
            /// <summary>
            /// The AddInId is supplied by the caller and combined with the fixed GUID to form this
            /// updater's UpdaterId.
            /// </summary>
            public DMUpdater(AddInId id)
            {
                // The updater GUID has to stay fixed so Revit sees the same updater in every
                // session.
                m_updaterId = new UpdaterId(id, new Guid("EF43510F-38CB-4980-844C-72174A674D56"));
            }
            /// <summary>
            /// Revit calls this with the changed element ids when a registered trigger fires.
            /// </summary>
            public void Execute(UpdaterData data)
            {
                // Does nothing unless m_updateActive has been set elsewhere.
                if (m_updateActive == false)
                    return;
                ICollection<ElementId> ids_added = data.GetAddedElementIds();
            }
            /// <summary>
            /// Revit uses this id to pair the registered updater with its triggers.
            /// </summary>
            public UpdaterId GetUpdaterId()
            {
                return m_updaterId;
            }
            /// <summary>
            /// Revit reports this name and the text from GetAdditionalInformation when it lists the
            /// updater.
            /// </summary>
            public string GetUpdaterName()
            {
                return "SetFittingParams";
            }
            public string GetAdditionalInformation()
            {
                return "Not loaded";
            }
            /// <summary>
            /// The returned priority places this updater in Revit's execution order among
            /// registered updaters.
            /// </summary>
            public ChangePriority GetChangePriority()
            {
                // Registered with the Annotations change priority.
                return ChangePriority.Annotations;
            }
        }
        /// <summary>
        /// Six static timing accumulators, each starting at zero.
        /// </summary>
        public class TimeTest
        {
            public static double time_mycabletray = 0, time_next_tray = 0, time_while = 0, time_while1 = 0, time_while2 = 0, time_draw = 0;
        }
        /// <summary>
        /// Checks 2019, 2020, 2021 and 2022 in that order and returns the first match. For example,
        /// a VersionNumber of "2020" fails the "2019" check and yields "2020".
        /// </summary>
        public static string GetRevitVersion(UIControlledApplication uiControlledApplication)
        {
            string version = uiControlledApplication.ControlledApplication.VersionNumber;
            string vers = "";
            // Matched by substring of VersionNumber, so "2021" maps to "2021"; any other release
            // falls through and returns "".
            if (version.Contains("2019")) vers = "2019";
            else if (version.Contains("2020")) vers = "2020";
            else if (version.Contains("2021")) vers = "2021";
            else if (version.Contains("2022")) vers = "2022";
            // The result goes to RevitVersion and from there to FSKPaths.FSKPathsIni.
            return vers;
        }
    }
}
