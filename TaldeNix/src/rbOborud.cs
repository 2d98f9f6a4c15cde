/*
 * Lays out lighting fixtures or sockets in MEP spaces picked on a floor plan. Before that, it
 * offers to create spaces at host or linked rooms of the active level that no space yet contains.
 * Execute gathers rooms and spaces, runs CheckCreateParams and reads fixture and socket types. It
 * then shows the Oborud form and a LayoutSvet or LayoutRoz grid, and turns each row into a
 * SpaceData. Lighting goes through GetSpaceSides, GetCountSvetilnikov and PrepPoints4Svet; sockets
 * go through GetWallProfile and a walk round the space's bounding rectangle that steps around door
 * and window spans. Execute sets the static doc and type lists that the form builders read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PARMANAGE;
using TaldeNix.Forms;
using View = Autodesk.Revit.DB.View;

namespace TaldeNix
{
    /// <summary>
    /// With manual transaction mode every model change below runs inside a Transaction this command
    /// starts and commits itself; each one is named with the string of a new Guid's hash code.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class rbOborud : IExternalCommand
    {
        /// <summary>
        /// Set at the start of each Execute and kept between runs; FormOborud, PrepFormRasstSvet
        /// and FormRasstRoz read doc, so they work only after Execute has assigned it.
        /// </summary>
        public static UIDocument uiDoc;
        public static Document doc;

        /// <summary>
        /// Area threshold in Revit's internal square feet; rooms and spaces at or below it, such as
        /// those whose Area is zero, are left out here and in GetLinkRoomsDatas.
        /// </summary>
        double minArea = 0.0001;

        /// <summary>
        /// Name and elevation of every level in the document, filled in Execute; the lighting
        /// branch maps a grid row's level name to an elevation through it, taking the first level
        /// with that name.
        /// </summary>
        List<(string,double)> levElevs = null;

        /// <summary>
        /// Refilled from the document on each run; the grid combo boxes list their famSymbName
        /// values, and grid rows are matched back to entries by that name.
        /// </summary>
        public static List<SvetData> allSvetData = new List<SvetData>();
        public static List<RozData> allRozData = new List<RozData>();
        /// <summary>
        /// Name of the schedule view that holds the normative illuminance lookup; CheckCreateParams
        /// copies it from the template when absent, and PrepFormRasstSvet reads its rows and the
        /// elements owned by it.
        /// </summary>
        public static string spravNormOsvesch = "GS_Справочник нормируемой освещенности";

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            uiDoc = commandData.Application.ActiveUIDocument;
            doc = uiDoc.Document;
            View vid_ = doc.ActiveView;

            // The level filters below use ActiveView.GenLevel, which a floor plan has, so other
            // view types stop here with Failed before anything in the model changes.
            if (!vid_.ViewType.Equals(ViewType.FloorPlan))
            {
                _ = MessageBox.Show("Необходимо перейти на план этажа");
                return Result.Failed;
            }

            var levs = new FilteredElementCollector(doc);
            IEnumerable<Level> levels = levs.OfClass(typeof(Level)).Cast<Level>();
            if (levels == null)
            {
                MessageBox.Show("Не найдены уровни");
                return Result.Failed;
            }
            levElevs = levels.Select(x => (x.Name, x.Elevation)).ToList();

            var collector = new FilteredElementCollector(doc);
            List<SpatialElement> allNeedSpaces = collector.OfClass(typeof(SpatialElement)).Cast<SpatialElement>().ToList();
            // Existing spaces on the active level; they decide which rooms still need a space, and
            // this command does not change them.
            List<Space> spacesInMain = allNeedSpaces.FindAll(x => x is Space).Cast<Space>().ToList().FindAll(x => x.LevelId == doc.ActiveView.GenLevel.Id && x.Area>minArea );

            var collector2 = new FilteredElementCollector(doc);
            List<SpatialElement> allSpatElems = collector2.OfClass(typeof(SpatialElement)).Cast<SpatialElement>().ToList();
            List<Room> roomsOnView = allSpatElems.FindAll(x => x is Room).Cast<Room>().ToList().FindAll(x => x.LevelId == doc.ActiveView.GenLevel.Id && x.Area > minArea);
            // Each room is paired with its location point raised by InternalPointZ, the point that
            // both the containment test and NewSpace use.
            var p = roomsOnView.Select(x => (GetRoomInternalPoint(x), x)).ToList();
            // A room is kept only when no existing space contains its point; a room whose point
            // falls inside any space on the level, even one with another name, gets no new space.
            var roomsForCreateSpace = p.FindAll(w => spacesInMain.Find(y=>y.IsPointInSpace(w.Item1))==null);
            // Rooms in linked models are matched by level elevation within 0.1 ft of the active
            // level. Their points and levels are taken into host coordinates by the link's
            // transform.
            var roomLinks = GetLinkRoomsDatas(doc, doc.ActiveView.GenLevel.Elevation);
            // Same containment test for linked rooms, whose points GetLinkRoomsDatas has already
            // taken into host coordinates.
            var roomLinksForCreateToo = roomLinks.FindAll(x=>spacesInMain.Find(y=>y.IsPointInSpace(x.Item1))==null);

            // Failed is returned only when the level has no space and no room, host or linked,
            // that could get one.
            if (spacesInMain.Count == 0 && roomsForCreateSpace.Count == 0 && roomLinksForCreateToo.Count == 0)
            {
                MessageBox.Show("Отсутствуют помещения и пространства. Создайте их или подгрузите связанный файл, который их содержит");
                return Result.Failed;
            }

            //список помещений без пространств!!!
            if(roomLinksForCreateToo.Count > 0 || roomsForCreateSpace.Count>0)
            {
                // One question covers both host and linked rooms; answering No skips creation and
                // goes on with the spaces that already exist.
                DialogResult dialogCreate = MessageBox.Show("Создать автоматически на текущем плане все возможные пространства?", "", MessageBoxButtons.YesNo);
                if(dialogCreate == DialogResult.Yes)
                {
                    if(roomsForCreateSpace.Count>0)
                    {
                        // Host rooms get their spaces in one transaction, committed before the
                        // linked rooms are handled, so these spaces stay even if a later step ends
                        // the command.
                        using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                        {
                            t.Start();
                            foreach (var room in roomsForCreateSpace)
                            {
                                // The space is placed on the active level at the room point's X
                                // and Y only; the point's Z is not used.
                                Space space = doc.Create.NewSpace(doc.ActiveView.GenLevel, new UV(room.Item1.X, room.Item1.Y));
                                // GetParam reports whether the space has the named parameter, so
                                // each Set runs only when it exists; the safety factor starts at 1
                                // and the room's name is copied onto the space.
                                if (Helper.CSetGetParams.GetParam(space, "TaldeNix.Коэффициент запаса", out Parameter p0)) p0.Set(1);
                                if (Helper.CSetGetParams.GetParam(space, "Имя", out Parameter p8)) p8.Set(room.Item2.Name.ToString());
                            }
                            t.Commit();
                        }
                    }

                    if(roomLinksForCreateToo.Count>0 )
                    {
                        var collectorTemp = new FilteredElementCollector(doc);
                        // Link types are gathered so that a parameter can be set on each before
                        // linked rooms get spaces; when there are none, linked rooms are not
                        // turned into spaces.
                        List<RevitLinkType> allLinks = collectorTemp.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(RevitLinkType)).Cast<RevitLinkType>().ToList();
                        if (allLinks.Count > 0)
                        {

                            using (Transaction tt = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                            {
                                tt.Start();
                                foreach (RevitLinkType rlt in allLinks)
                                {
                                    // 'Граница помещения' is set to 1 on each link type in the
                                    // same transaction, before any NewSpace call below.
                                    if (Helper.CSetGetParams.GetParam(rlt, "Граница помещения", out Parameter pp)) pp.Set(1);
                                }
                                foreach (var central in roomLinksForCreateToo)
                                {
                                    Space space = doc.Create.NewSpace(doc.ActiveView.GenLevel, new UV(central.Item1.X, central.Item1.Y));
                                    if (Helper.CSetGetParams.GetParam(space, "TaldeNix.Коэффициент запаса", out Parameter p0)) p0.Set(1);
                                    // 'Смещение предела' is written only when the tuple's third
                                    // value differs from zero by more than 0.0001.
                                    if (!Helper.Eqq(central.Item3 ,0.0,0.0001)) if (Helper.CSetGetParams.GetParam(space, "Смещение предела", out Parameter p1)) p1.Set(central.Item3);
                                    if (Helper.CSetGetParams.GetParam(space, "Имя", out Parameter p8)) p8.Set(central.Item2.Name.ToString());
                                }
                                tt.Commit();
                            }
                        }
                    }
                }
            }

            View vid = doc.ActiveView;

            // Must run before the forms are built, since they read the lookup schedule and the
            // TaldeNix parameters that this copies in from the template.
            CheckCreateParams(uiDoc);
            // If either type list comes back empty, the command ends as Succeeded and keeps any
            // spaces already created above.
            allSvetData = SvetData.GetAllSvetData(doc);
            if (allSvetData.Count == 0)
            {
                MessageBox.Show("В проект не загружены семейства для размещения (категория 'Осветительные приборы')");
                return Result.Succeeded;
            }
            allRozData = RozData.GetAllRozData(doc);
            if (allRozData.Count == 0)
            {
                MessageBox.Show("В проект не загружены семейства для размещения (категория 'Электрические приборы')");
                return Result.Succeeded;
            }
            // FormOborud returns null when the document has no spaces at all.
            Forms.Oborud form = FormOborud(vid);
            if(form == null) return Result.Succeeded;

            if(form.ShowDialog()==DialogResult.Cancel) return Result.Succeeded;

            List<(string, string, double, string, int)> selSpaces = new List<(string, string, double, string, int)>();
            // Only visible rows whose first cell, the check box, is true are taken, so a hidden
            // row is left out even if ticked. Each tuple holds number, name, area, level text and
            // the space's id.
            foreach (DataGridViewRow row in form.dataGridSpaces.Rows)
            {
                if (!row.Visible) continue;
                bool isSelect = (bool)row.Cells[0].Value;
                if (isSelect)
                {
                    string rp = row.Cells[1].Value as string;
                    string rr = row.Cells["SpaceName"].Value as string;
                    double sc = (double)row.Cells["SpaceArea"].Value;
                    string sf = row.Cells["SpaceLevel"].Value as string;
                    int sp = (int)row.Cells["ids"].Value;
                    selSpaces.Add((rp, rr, sc, sf, sp));
                }
            }
            if (selSpaces.Count == 0) return Result.Succeeded;

            // svetORroz picks which of the two layouts runs; each opens its own grid form and
            // places elements only after OK.
            if(form.svetORroz == Oborud.svet_roz.svet)
            {
                LayoutSvet lsvet = PrepFormRasstSvet(selSpaces);

                if (lsvet.ShowDialog() == DialogResult.OK)
                {
                    SvetRozRasstData svrd = new SvetRozRasstData();
                    svrd.spsData = new List<SpaceData>();

                    // Vertical wins over chess when both boxes are checked; with neither checked
                    // the type is 3.
                    if(lsvet.chBoxVertic.Checked) svrd.tipRasstSvet = 1; else if(lsvet.chBoxShahm.Checked) svrd.tipRasstSvet = 2; else svrd.tipRasstSvet = 3;

                    foreach (DataGridViewRow row in lsvet.dataGridMain.Rows)
                    {
                        // Rows left at the "(нет)" placeholder, which PrepFormRasstSvet puts first
                        // in the classification list, get no fixtures.
                        if ((row.Cells["classif"].Value as string) == "(нет)") continue;
                        SpaceData spaceData = new SpaceData();
                        spaceData.nId = (int)row.Cells["ids"].Value;
                        spaceData.levelName = (string)row.Cells["level"].Value;
                        // When the row's level name matches no level, levelElev keeps its default
                        // of 0, and fixtures are then placed relative to elevation 0.
                        var yy = levElevs.FindIndex(x => x.Item1 == spaceData.levelName);
                        if (yy != -1) spaceData.levelElev = levElevs[yy].Item2;
                        spaceData.otragPol = Helper.GetGridValues.GetDoubleFromCell(row.Cells["pol_otrag"]);
                        spaceData.otragSteny = Helper.GetGridValues.GetDoubleFromCell(row.Cells["wall_otrag"]);
                        spaceData.otragPotolok = Helper.GetGridValues.GetDoubleFromCell(row.Cells["potolok_otrag"]);
                        spaceData.rabPlane_mm = Helper.GetGridValues.GetDoubleFromCell(row.Cells["rabplane"]);
                        spaceData.svetheight_mm = Helper.GetGridValues.GetDoubleFromCell(row.Cells["svheight"]);
                        spaceData.svetrozName = row.Cells["tip_svetka"].Value.ToString();
                        // The fixture type is matched back by the name chosen in the combo box,
                        // whose list came from allSvetData.
                        spaceData.svetData = allSvetData.Find(x => x.famSymbName == spaceData.svetrozName);
                        spaceData.svetPodves_mm = 0.0;
                        spaceData.space = doc.GetElement(new ElementId(spaceData.nId)) as Space;
                        // The normative illuminance is read as text from the space and parsed with
                        // Helper.My_St2D; GetParamValue's own result is discarded.
                        _ = Helper.CSetGetParams.GetParamValue(spaceData.space, "Нормативная освещенность", out string normValue);
                        spaceData.normatOsvesch = Helper.My_St2D(normValue);
                        spaceData.koefZap = Helper.GetGridValues.GetDoubleFromCell(row.Cells["koef_zapasa"]);

                        svrd.spsData.Add(spaceData);
                    }

                    PlaceSvetilniki(doc, svrd);
                }
            }
            else if(form.svetORroz== Oborud.svet_roz.roz)
            {
                LayoutRoz lroz = FormRasstRoz(selSpaces);
                DialogResult dr = lroz.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    SvetRozRasstData svrd = new SvetRozRasstData();
                    svrd.spsData = new List<SpaceData>();

                    // Every row becomes a SpaceData here; unlike the lighting branch, there is no
                    // placeholder row to skip.
                    foreach (DataGridViewRow row in lroz.dataGridMain.Rows)
                    {
                        SpaceData spaceData = new SpaceData();
                        spaceData.nId = (int)row.Cells["ids"].Value;
                        // Shift and interval arrive as text in mm and are parsed with
                        // Helper.My_St2D; PlaceRozetki uses the shift as the socket height above
                        // the level.
                        spaceData.rozSmeschenie_mm = Helper.My_St2D(row.Cells["shift"].Value as string);
                        spaceData.rozInterval_mm = Helper.My_St2D(row.Cells["interval"].Value as string);
                        spaceData.svetrozName = (string)row.Cells["tip_roz"].Value;
                        spaceData.rozData = allRozData.Find(x => x.famSymbName == spaceData.svetrozName);
                        spaceData.space = doc.GetElement(new ElementId(spaceData.nId)) as Space;
                        // Each row's level elevation is found through the space's ROOM_LEVEL_ID
                        // and a fresh collector over all levels.
                        Parameter par = spaceData.space.get_Parameter(BuiltInParameter.ROOM_LEVEL_ID);
                        ElementId levId = par.AsElementId();
                        FilteredElementCollector flc = new FilteredElementCollector(doc);
                        Level l = flc.OfClass(typeof(Level)).Cast<Level>().FirstOrDefault(w => w.Id == levId);
                        spaceData.levelHeight = l.Elevation;

                        svrd.spsData.Add(spaceData);
                    }

                    PlaceRozetki(doc, svrd);
                }
            }
            return Result.Succeeded;
        }

        public static string ParamClassifOsvesch = "";
        /// <summary>
        /// Lists every space in the document, not only the active level's, with its number, name,
        /// scaled area, level text and id. It also fills the name and level check lists and the
        /// area range used to filter the grid.
        /// </summary>
        private Oborud FormOborud(View vid_)
        {
            // Areas read from "Площадь" are multiplied by this fixed factor before they are shown
            // and before the range is taken.
            double xx = 0.09294447817793296;

            var collector = new FilteredElementCollector(doc);
            var items = collector.OfClass(typeof(SpatialElement)).Cast<SpatialElement>().ToList();
            List<Space> spaces = items.FindAll(x => x is Space).Cast<Space>().ToList();

            if (spaces.Count == 0) return null;

            Forms.Oborud oborud = new Oborud();

            List<string> selNames = new List<string>();
            List<string> selLevels = new List<string>();
            double minArea = -1;
            double maxArea = -1;

            foreach (Space space in spaces)
            {
                // A space is left out when its number, name or area parameter cannot be read, or
                // when its area is zero within 0.0001.
                if (!Helper.CSetGetParams.GetParamValue(space, "Номер", out string SpacePrefix)) continue;
                if (!Helper.CSetGetParams.GetParamValue(space, "Имя", out string SpaceName)) continue;
                if (!Helper.CSetGetParams.GetParamValue(space, "Площадь", out double SpaceArea, true)) continue;
                if(Helper.Eqq(SpaceArea,0.0,0.0001)) continue;

                SpaceArea *= xx;
                // -1 marks both bounds as unset, so the first kept space sets both; areas 12.3,
                // 5.0 and 40 give 5 and 40. The bounds use the value before rounding to two
                // places.
                if (minArea < 0) minArea = SpaceArea; else if (SpaceArea < minArea) minArea = SpaceArea;
                if (maxArea < 0) maxArea = SpaceArea; else if (SpaceArea > maxArea) maxArea = SpaceArea;
                SpaceArea = Math.Round(SpaceArea, 2);

                // Of the parameters named "Уровень", the first with string storage gives the level
                // text. A space without one gets no row, though its area has already widened the
                // range.
                var pars = space.GetParameters("Уровень").ToList();
                var ppp = pars.Find(x => x.StorageType == StorageType.String);
                if (ppp != null)
                {
                    string levV = ppp.AsString();
                    // Column order is check box, number, name, area, level, id; Execute reads the
                    // first two by index and the rest by column name.
                    oborud.dataGridSpaces.Rows.Add(true, SpacePrefix, SpaceName, SpaceArea, levV, space.Id.IntegerValue);
                    if (!selNames.Contains(SpaceName)) selNames.Add(SpaceName);
                    if (!selLevels.Contains(levV)) selLevels.Add(levV);
                }
            }

            // Names and levels are each added once and start checked, with the form's checkedNames
            // and checkedLevels lists kept in step.
            selNames.ForEach(x => {
                int v = oborud.chListName.Items.Add(x);
                oborud.chListName.SetItemChecked(v, true);
                oborud.checkedNames.Add(x);
            });
            oborud.textBoxAreaFrom.Text = minArea.ToString("0.##");
            oborud.textBoxAreaTo.Text = maxArea.ToString("0.##");
            selLevels.ForEach(x => {
                int v = oborud.chListLevel.Items.Add(x);
                oborud.chListLevel.SetItemChecked(v, true);
                oborud.checkedLevels.Add(x);
            });

            oborud.canreact = true;
            return oborud;
        }

        /// <summary>
        /// Fills the lighting grid for the chosen spaces with values read from each space, falling
        /// back to defaults where parameters are unset.
        /// </summary>
        private LayoutSvet PrepFormRasstSvet(List<(string, string, double, string,int)> selSpaces)
        {
            // The first column of each row of the lookup schedule becomes a classification choice,
            // with "(нет)" put in front as the no-choice entry.
            List<List<string>> specif = CScheduleUtils.GetDataFromAnySpecif(doc, spravNormOsvesch, 2);
            List<string> vals1 = specif.Select(x => x[0]).ToList();
            vals1.Insert(0, "(нет)");

            // Every non-type element whose owner view has the lookup schedule's name is passed to
            // LayoutSvet; elements whose OwnerViewId resolves to nothing are left out.
            var allViews = new FilteredElementCollector(doc).WhereElementIsNotElementType().Where(x =>
            {
                if (x.OwnerViewId == null) return false;
                Element vi = doc.GetElement(x.OwnerViewId);
                if (vi == null) return false;
                return vi.Name == spravNormOsvesch;
            }).ToList();
            // Fixture names for the combo box; names2[0] is the fallback, and Execute has already
            // made sure allSvetData is not empty.
            List<string> names2 = allSvetData.Select(x=>x.famSymbName).ToList();

            LayoutSvet lsvet = new LayoutSvet(doc, allViews, allSvetData);

            DataGridViewComboBoxColumn col = lsvet.dataGridMain.Columns["classif"] as DataGridViewComboBoxColumn;
            col.DataSource = vals1;
            col = lsvet.dataGridMain.Columns["tip_svetka"] as DataGridViewComboBoxColumn;
            col.DataSource = names2;
        
            foreach((string,string,double,string,int) sps in selSpaces)
            {
                Element space = doc.GetElement(new ElementId(sps.Item5));

                string valClass = "";
                Parameter p = null;
                // The first parameter whose name contains this text supplies the classification,
                // and its full name is kept in the static ParamClassifOsvesch. When no space has
                // one, that field keeps whatever it held before.
                foreach (Parameter par in space.Parameters) if (par.Definition.Name.Contains("Классификация по СП52.13330"))
                    {
                        p = par;
                        ParamClassifOsvesch = par.Definition.Name;
                        break;
                    }
                if (p != null) valClass = p.AsValueString();

                // Reflectances are read as stored fractions and shown multiplied by 100, so 0.7
                // appears as 70; the work plane height is converted to mm.
                Helper.CSetGetParams.GetParamValue(space, "Отражательная способность пола", out double pol, true);
                Helper.CSetGetParams.GetParamValue(space, "Отражательная способность стены", out double wall, true);
                Helper.CSetGetParams.GetParamValue(space, "Отражательная способность потолка", out double pot, true);
                Helper.CSetGetParams.GetParamValue(space, "Рабочая плоскость для расчета освещения", out double hplane, true);

                ElementId tipSvetId = null;
                string nameSvet = "";
                // Without the type parameter the first fixture name is used; a stored id that
                // matches no entry in allSvetData also falls back to it.
                if (Helper.CSetGetParams.GetParam(space, "TaldeNix.Тип светильника", out Parameter par2)) tipSvetId = par2.AsElementId();
                if (tipSvetId == null) nameSvet = names2[0];
                else
                {
                    SvetData svetData = allSvetData.Find(x => x.fsSvet.Id == tipSvetId);
                    string tmp = svetData?.famSymbName;
                    if (tmp == null) tmp = names2[0];
                    nameSvet = tmp;
                }

                Helper.CSetGetParams.GetParamValue(space, "TaldeNix.Коэффициент запаса", out double k2, true);
                // A safety factor below FSKParams.min_double, such as an unset one, is shown as
                // 1.0.
                if (k2 < FSKParams.min_double) k2 = 1.0;
                
                // Two fixed starting values, 2700 and 1380, fill their columns for every row; the
                // space id goes last so Execute can find the space again.
                lsvet.dataGridMain.Rows.Add(new object[] { sps.Item1, sps.Item2, sps.Item3, sps.Item4, valClass, pol * 100.0, wall * 100.0, pot * 100.0, hplane * GSmartConsts.ft2mm, 2700, nameSvet, 1380, k2, sps.Item5 });
            }
            lsvet.canreact = true;
            return lsvet;
        }

        /// <summary>
        /// Fills the socket grid the same way, with a shift, an interval and a socket type for each
        /// space.
        /// </summary>
        private LayoutRoz FormRasstRoz(List<(string, string, double, string, int)> selSpaces)
        {
            LayoutRoz lroz = new LayoutRoz(doc, allRozData);

            List<string> names = allRozData.Select(x=>x.famSymbName).ToList();
            DataGridViewComboBoxColumn col = lroz.dataGridMain.Columns["tip_roz"] as DataGridViewComboBoxColumn;
            col.DataSource = names;

            foreach((string,string,double,string,int) selsp in selSpaces)
            {
                Element space = doc.GetElement(new ElementId(selsp.Item5));

                Helper.CSetGetParams.GetParamValue(space, "TaldeNix.Интервал", out double interval, true);
                // An interval below FSKParams.min_double is replaced by a fixed default in feet
                // before it is shown in mm.
                if (interval < FSKParams.min_double) interval = 9.84251968503937;

                ElementId tipRoztId = null;
                if (Helper.CSetGetParams.GetParam(space, "TaldeNix.Тип розетки", out Parameter par2)) tipRoztId = par2.AsElementId();
                string nameRozt = "";
                // As for fixtures, a missing parameter or an id with no match in allRozData falls
                // back to the first socket name.
                if (tipRoztId == null) nameRozt = names[0];
                else
                {
                    RozData rozData = allRozData.Find(x => x.fsRoz.Id == tipRoztId);
                    string tmp = rozData?.famSymbName;
                    if (tmp == null) tmp = names[0];
                    nameRozt = tmp;
                }

                // The shift starts as the text "200" in mm and the interval is shown in mm as
                // text; Execute parses both back.
                lroz.dataGridMain.Rows.Add(new object[] { selsp.Item1, selsp.Item2, selsp.Item3, selsp.Item4, "200", (interval * GSmartConsts.ft2mm).ToString(), nameRozt, selsp.Item5 });
            }
            lroz.canreact = true;
            return lroz;
        }
                
        /// <summary>
        /// Room index: A·B divided by the product of the height between fixtures and work plane and
        /// (A+B). Mode 0 takes that height as H minus svetSvesHeight minus hplane; mode 1 takes it
        /// as svetSvesHeight minus hplane. With mode 1, A 6000, B 4000, 2700 and 800 give 24e6 /
        /// (1900·10000) ≈ 1.26. All lengths must share one unit, and a zero height difference gives
        /// an infinite double.
        /// </summary>
        internal static double GetIndexPomesch(int reg, double A, double B, double H, double svetSvesHeight, double hplane)
        {
            if (reg == 0) return A * B / (H - svetSvesHeight - hplane) / (A + B);
            else return A * B / (svetSvesHeight - hplane) / (A + B);
        }

        /// <summary>
        /// Returns 0.5 whatever the reflectances and index are; GetCountSvetilnikov divides by it
        /// as the utilisation factor.
        /// </summary>
        internal static double GetKoefOtrag(double otragPol, double otragStena, double otragPotolok, double indexPomesch)
        {
            return 0.5;
        }

        /// <summary>
        /// Measures the space from its first boundary loop. Segments with no change in Y add their
        /// length to the first sum and all others to the second; each sum is then halved and
        /// converted to mm. A 6 by 4 ft rectangle gives 12 and 8 ft, hence 6 ft and 4 ft in mm. The
        /// third value is the loop's smallest X with its largest Y, or null when the space has no
        /// boundary.
        /// </summary>
        internal static (double, double, XYZ) GetSpaceSides(Space sp)
        {
            (double, double, XYZ) res = (0, 0, XYZ.Zero);

            double betweenUpper = 0, betweenLower = 0;
            XYZ leftTop = null;

            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            IList<IList<BoundarySegment>> boundSegments = sp.GetBoundarySegments(opt);
            if (boundSegments.Count > 0)
            {
                IList<BoundarySegment> allItems = boundSegments[0];
                List<(double, double)> coords = new List<(double, double)>();
                foreach (BoundarySegment boundSeg in allItems)
                {
                    Curve cur = boundSeg.GetCurve();
                    XYZ p1 = cur.GetEndPoint(0);
                    XYZ p2 = cur.GetEndPoint(1);
                    double dist = cur.Length;
                    coords.Add((p1.X, p1.Y));
                    coords.Add((p2.X, p2.Y));
                    var p21 = p2 - p1;
                    // An arc's full length is counted, but which sum it joins is judged from its
                    // end points only.
                    if (Helper.Eqq(p21.Y,0.0, 0.0001)) betweenUpper += dist; else betweenLower += dist;
                }
                double leftX = coords.Min (x=>x.Item1);
                double rightY = coords.Max (x =>x.Item2);
                
                leftTop = new XYZ(leftX, rightY, 0);
            }
            res = (betweenUpper * GSmartConsts.ft2mm / 2.0, betweenLower * GSmartConsts.ft2mm / 2.0, leftTop);
            return res;
        }

        /// <summary>
        /// Fixture count is ceil(E · S · kZap / (η · gg · lumen)), with S = A·B in m² from lengths
        /// in mm and η from GetKoefOtrag. With A 6000, B 4000, E 300, kZap 1, η 0.5 and 2000 lm
        /// this gives 300·24/1000 = 7.2, so 8 fixtures.
        /// </summary>
        internal static int GetCountSvetilnikov(int reg, double A, double B, double H, double otragPol, double otragSteny, double otragPotolok, double svetSvesHeight, double hPlane, double kZap, double E_normativnOsvesch, double intensLampy)
        {
            double indexPomesch = GetIndexPomesch(reg, A, B, H, svetSvesHeight, hPlane);
            double koefOtrag = GetKoefOtrag(otragPol, otragSteny, otragPotolok, indexPomesch);
            double ss = A / 1000.0 * B / 1000.0;
            int gg = 1;
            return (int)Math.Ceiling(E_normativnOsvesch * ss * kZap / (koefOtrag * gg * intensLampy));
        }

        /// <summary>
        /// Numbers of fixtures that fit along X and Y, from PrepPoints4Svet; ChooseGrid uses only
        /// their ratio and which of the two is larger.
        /// </summary>
        struct GridCounts
        {
            public int nx;
            public int ny;
        }

        /// <summary>
        /// For 1 to 15 fixtures it lists (long, short) layouts, some with more cells than asked,
        /// such as (2,2) for 3. It takes the one whose long/short ratio is nearest the room's ratio
        /// of fit counts, turned so the long count runs along the axis that fits more. For 8 with
        /// nx 10 and ny 5, ratio 2 matches (4,2) exactly, returned as 4 along X; with nx 5 and ny
        /// 10 it returns (2,4).
        /// </summary>
        private static (int, int) ChooseGrid(int nn, ref GridCounts grid)
        {
            List<(int, int)> cells = new List<(int, int)>();
            switch (nn)
            {
                case 1: cells.Add((1, 1)); break;
                case 2: cells.Add((2, 1)); break;
                case 3: cells.Add((3, 1)); cells.Add((2, 2)); break;
                case 4: cells.Add((4, 1)); cells.Add((2, 2)); break;
                case 5: cells.Add((5, 1)); cells.Add((3, 2)); break;
                case 6: cells.Add((6, 1)); cells.Add((3, 2)); break;
                case 7: cells.Add((7, 1)); cells.Add((4, 2)); break;
                case 8: cells.Add((8, 1)); cells.Add((4, 2)); cells.Add((3, 3)); break;
                case 9: cells.Add((9, 1)); cells.Add((5, 2)); cells.Add((3, 3)); break;
                case 10: cells.Add((10, 1)); cells.Add((5, 2)); cells.Add((4, 3)); break;
                case 11: cells.Add((11, 1)); cells.Add((4, 3)); break;
                case 12: cells.Add((12, 1)); cells.Add((6, 2)); cells.Add((4, 3)); break;
                case 13: cells.Add((13, 1)); cells.Add((7, 2)); cells.Add((5, 3)); break;
                case 14: cells.Add((14, 1)); cells.Add((7, 2)); cells.Add((5, 3)); break;
                case 15: cells.Add((15, 1)); cells.Add((5, 3)); cells.Add((4, 4)); break;

                default:
                    // Above 15 fixtures, the columns are ceil(sqrt(nx/ny·nn)) and the rows the
                    // floor of ny/nx times that root. For 20 with nx 10 and ny 5, sqrt(40) ≈ 6.32
                    // gives 7 columns and 3 rows, 21 points.
                    double nee = Math.Sqrt(grid.nx * 1.0 / grid.ny * nn);
                    int n2 = (int)Math.Ceiling(nee);
                    int n1 = (int)Math.Floor(grid.ny * 1.0 / grid.nx * nee);
                    cells.Add((n2, n1));
                    break;
            }


            if (nn <= 15)
            {
                int nLong = grid.nx, nShort = grid.ny;
                if (grid.nx < grid.ny)
                {
                    nLong = grid.ny; nShort = grid.nx;
                }
                // When the shorter count is zero the ratio is infinite or NaN, every difference
                // ties, and the stable OrderBy keeps the first candidate, the single line (nn,1).
                double ratio0 = nLong * 1.0 / nShort;
                var res2 = cells.Select(x => (Math.Abs(ratio0 - x.Item1 * 1.0 / x.Item2), x.Item1, x.Item2)).ToList().OrderBy(x => x.Item1);
                if (grid.nx < grid.ny) return (res2.First().Item3, res2.First().Item2); else return (res2.First().Item2, res2.First().Item3);
            }
            else return (cells[0].Item1, cells[0].Item2);
        }

        /// <summary>
        /// Carries the host document into GetWallProfile, which reads it through the ref parameter.
        /// </summary>
        struct DocContext
        {
            public Document doc;
        }

        /// <summary>
        /// Builds the four sides of the space's axis-aligned bounding rectangle in clockwise order
        /// from the top-left corner and records door and window openings on them. It returns those
        /// sides, the top-left corner, and the wall faces with their references (link references
        /// for linked walls).
        /// </summary>
        static (List<WallLine>, XYZ, List<(Face, Reference)>) GetWallProfile(Space sp, ref DocContext context)
        {
            List<WallLine> windowsStenaArea = new List<WallLine>();

            WallLine wallMax1 = null, wallMax2 = null, wallMax3 = null, wallMax4 = null;
            // This local shadows the static field and holds the link document of the latest linked
            // wall.
            Document doc = null;
            XYZ baseLeftOrigin = null;

            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            IList<IList<BoundarySegment>> boundSegments = sp.GetBoundarySegments(opt);

            if (boundSegments.Count > 0)
            {
                // Only the first boundary loop sets the rectangle; any further loops are not read.
                IList<BoundarySegment> allItems = boundSegments[0];
                List<(double, double)> coordinates = new List<(double, double)>();

                foreach (BoundarySegment bSeg in allItems)
                {
                    Curve boundary = bSeg.GetCurve();
                    XYZ pLeft0 = boundary.GetEndPoint(0);
                    XYZ pRight0 = boundary.GetEndPoint(1);
                    coordinates.Add((pLeft0.X, pLeft0.Y));
                    coordinates.Add((pRight0.X, pRight0.Y));
                }
                double leftX = coordinates.Min(x=>x.Item1);
                double topY = coordinates.Max(x=>x.Item2);
                double rightX = coordinates.Max(x=>x.Item1);
                double bottomY = coordinates.Min(x => x.Item2);

                baseLeftOrigin = new XYZ(leftX, topY, 0);

                // Sides run clockwise: top left to right, right top to bottom, bottom right to
                // left, left bottom to top, with dir 1 for X and 2 for Y. With X 0..10 and Y 0..6
                // the lengths are 10, 6, 10 and 6. PlaceRozetki relies on this order; with no
                // boundary the list stays empty.
                wallMax1 = new WallLine() { p1 = new XYZ(leftX, topY, 0), p2 = new XYZ(rightX, topY, 0), len = rightX - leftX, dir = 1 };
                wallMax2 = new WallLine() { p1 = new XYZ(rightX, topY, 0), p2 = new XYZ(rightX, bottomY, 0), len = topY - bottomY, dir = 2 };
                wallMax3 = new WallLine() { p1 = new XYZ(rightX, bottomY, 0), p2 = new XYZ(leftX, bottomY, 0), len = rightX - leftX, dir = 1 };
                wallMax4 = new WallLine() { p1 = new XYZ(leftX, bottomY, 0), p2 = new XYZ(leftX, topY, 0), len = topY - bottomY, dir = 2 };

                windowsStenaArea.Add(wallMax1);
                windowsStenaArea.Add(wallMax2);
                windowsStenaArea.Add(wallMax3);
                windowsStenaArea.Add(wallMax4);
            }

            var options00 = new SpatialElementBoundaryOptions();
            // The geometry calculator measures to finish faces, and its side subfaces name the
            // element that bounds each part of the space.
            options00.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
            SpatialElementGeometryCalculator calculator = new SpatialElementGeometryCalculator(context.doc, options00);
            SpatialElementGeometryResults results = calculator.CalculateSpatialElementGeometry(sp);
            
            Options opt22 = new Options();
            opt22.ComputeReferences = true;
            Solid roomSolid22 = results.GetGeometry();

            List<(Face, Reference)> backFaces = new List<(Face, Reference)>();

                foreach (Face fac in roomSolid22.Faces)
            {
                IList<SpatialElementBoundarySubface> subfaces = results.GetBoundaryFaceInfo(fac);
                foreach (SpatialElementBoundarySubface subface in subfaces)
                {
                    SubfaceType subfaceType = subface.SubfaceType;
                    if (subfaceType == SubfaceType.Side)
                    {
                        Wall hostWall = null;
                        // A LinkedElementId of InvalidElementId means the bounding wall is in the
                        // host; otherwise the wall is read from the link document through the link
                        // instance.
                        ElementId hostWallEleId = subface.SpatialBoundaryElement.LinkedElementId;
                        RevitLinkInstance ri = null;
                        if (hostWallEleId == ElementId.InvalidElementId)
                        {
                            hostWallEleId = subface.SpatialBoundaryElement.HostElementId;
                            hostWall = context.doc.GetElement(hostWallEleId) as Wall;
                        }
                        else
                        {
                            ri = context.doc.GetElement(subface.SpatialBoundaryElement.LinkInstanceId) as RevitLinkInstance;
                            doc = ri.GetLinkDocument();
                            hostWall = doc.GetElement(hostWallEleId) as Wall;
                        }
                        // A boundary that is not a wall, such as a column or a room separation
                        // line, has no side faces and no openings, so it is skipped.
                        if (hostWall == null) continue;
                        // Edges of a linked wall are in the link's coordinates and are taken into
                        // the host's by the link instance's transform.
                        Transform linkTr = ri == null ? Transform.Identity : ri.GetTotalTransform();

                        // The first exterior side face is taken. Its first edge loop is the wall's
                        // outline on that side, where openings cutting an edge show as notches and
                        // openings inside the face show as extra loops.
                        IList<Reference> sidefaceList = HostObjectUtils.GetSideFaces(hostWall, ShellLayerType.Exterior);
                        Face bwf2 = hostWall.GetGeometryObjectFromReference(sidefaceList[0]) as Face;
                        if (bwf2 == null)
                        {
                            continue;
                        }

                        // Every referenced face of every solid of the wall is collected with a
                        // host or link reference; a wall met by several subfaces adds its faces
                        // again.
                        GeometryElement ge3 = hostWall.get_Geometry(opt22);

                        foreach (GeometryObject gob in ge3)
                        {
                            Solid sol = gob as Solid;
                            if (null != sol)
                            {
                                foreach (Face fc in sol.Faces)
                                {
                                    if (fc.Reference != null)
                                    {

                                        // A host-model wall's face reference is used as it is; a
                                        // linked wall's is made into a link reference through ri.
                                        Reference rr11 = ri == null ? fc.Reference : fc.Reference.CreateLinkReference(ri);
                                        backFaces.Add((fc, rr11));
                                    }
                                }
                            }
                        }

                        IList<CurveLoop> CurveLoop2 = bwf2.GetEdgesAsCurveLoops();
                        List<XYZ> pnts = new List<XYZ>();
                        // The loop's edges become a point chain in host coordinates: the first
                        // edge's start, then each edge's end, so n edges give n+1 points. Each
                        // edge is read as a Line.
                        int yyyy = 0;
                        foreach (Curve cur in CurveLoop2[0])
                        {
                            Line l = cur as Line;
                            XYZ p1 = linkTr.OfPoint(l.GetEndPoint(0));
                            XYZ p2 = linkTr.OfPoint(l.GetEndPoint(1));
                            if (yyyy == 0)
                            {
                                pnts.Add(p1);
                                yyyy++;
                            }
                            pnts.Add(p2);
                        }

                        // A notch is four points where p1→p2 rises by more than 0.001 ft, p2→p3
                        // stays level and p4 returns to p1's height, as for a door cut into the
                        // bottom edge; its lower corners p1 and p4 are recorded. After a recorded
                        // notch the scan jumps four points, otherwise one. It starts at the second
                        // point and stops before p4 would reach the last point.
                        int yy0 = 1;
                        while (yy0 < pnts.Count - 3 - 1)
                        {
                            XYZ p1 = pnts[yy0];
                            XYZ p2 = pnts[yy0 + 1];
                            XYZ p3 = pnts[yy0 + 2];
                            XYZ p4 = pnts[yy0 + 3];

                            if (p2.Z > (p1.Z + 0.001) && Helper.Eqq(p3.Z,p2.Z,0.0001) && Helper.Eqq(p4.Z,p1.Z,0.0001))
                            {
                                bool hasCreate = WallLine.AddWinDoorIntoWallLine(windowsStenaArea, p1, p4);
                                if (hasCreate) yy0 += 4; else yy0++;
                            }
                            else yy0++;
                        }

                        // Each further loop is a hole in the face. Every horizontal edge of it is
                        // recorded, both head and sill of a window, so a window gives two spans
                        // over the same stretch of wall.
                        if (CurveLoop2.Count > 1)
                        {
                            int i = 1;
                            for (; i < CurveLoop2.Count; i++)
                            {
                                CurveLoop crv3 = CurveLoop2[i];
                                foreach (Curve crv in crv3)
                                {
                                    Line tempLine = crv as Line;
                                    if (Helper.Eqq(tempLine.Direction.DotProduct(XYZ.BasisZ), 0.0, 0.0001))
                                    {
                                        XYZ pr1 = linkTr.OfPoint(tempLine.GetEndPoint(0));
                                        XYZ pr2 = linkTr.OfPoint(tempLine.GetEndPoint(1));
                                        WallLine.AddWinDoorIntoWallLine(windowsStenaArea, pr1, pr2);
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // Each span is turned to run the same way as its side, so Item1 comes first along the
            // clockwise walk, and is then widened by 100 mm at each end. On the bottom side, which
            // runs toward −X, a span from X 7 to 8 becomes 8 to 7 before widening. PlaceRozetki
            // needs this order so each interval's start lies below its end.
            foreach (WallLine wline in windowsStenaArea)
            {
                if (wline.windows_doors.Count == 0) continue;
                List<(XYZ, XYZ)> wins_doors2 = new List<(XYZ, XYZ)>();

                for (int yy = 0; yy < wline.windows_doors.Count; yy++)
                {
                    (XYZ, XYZ) wds = wline.windows_doors[yy];
                    XYZ tmp1 = wline.p2 - wline.p1;
                    XYZ tmp2 = wds.Item2 - wds.Item1;
                    XYZ newWin1 = null;
                    XYZ newWin2 = null;

                    if (tmp1.DotProduct(tmp2) < 0.0)
                    {
                        newWin1 = wds.Item2;
                        newWin2 = wds.Item1;
                    }
                    else
                    {
                        newWin1 = wds.Item1;
                        newWin2 = wds.Item2;
                    }
                    XYZ tmp3 = (wline.p2 - wline.p1).Normalize();
                    newWin1 = newWin1 - tmp3 * 100 / GSmartConsts.ft2mm;
                    newWin2 = newWin2 + tmp3 * 100 / GSmartConsts.ft2mm;
                    wins_doors2.Add((newWin1, newWin2));
                }
                wline.windows_doors = new List<(XYZ, XYZ)>(wins_doors2);
            }

            return (windowsStenaArea, baseLeftOrigin, backFaces);
        }

        /// <summary>
        /// Inputs for one space, gathered from a grid row. The lighting branch fills the level,
        /// reflectance, height, norm and fixture fields; the socket branch fills the shift,
        /// interval, socket type and levelHeight.
        /// </summary>
        public class SpaceData
        {
            public int nId;
            public Space space;
            public string levelName;
            public double levelElev;
            public double otragPol;
            public double otragSteny;
            public double otragPotolok;
            public double rabPlane_mm;
            public double svetPodves_mm;    // свес светильников
            public double svetheight_mm;
            public double koefZap;
            public string svetrozName;
            public double normatOsvesch;
            public XYZ LeftTop;
            public double rozSmeschenie_mm;
            public double rozInterval_mm;
            public SvetData svetData;
            public RozData rozData;

            public double levelHeight;
        }

        /// <summary>
        /// A lighting fixture type with its size in mm, its lamp data and the axis its length runs
        /// along.
        /// </summary>
        public class SvetData
        {
            public FamilySymbol fsSvet;
            public string famSymbName;
            public double len_mm;
            public double width_mm;
            public double oneLampLumen;
            public int nKolichLamp;
            public double tolschina_mm;
            public int dirLen;      // 1 - towards X axis, 2 - Y axis

            /// <summary>
            /// Per-name fallback rows of (name, length mm, width mm, thickness mm, lamp lumen, lamp
            /// count, dirLen); GetAllSvetData uses the first row for any type name not listed.
            /// </summary>
            public static List<(string, double, double, double, double, int, int)> svetParams =
                                    new List<(string, double, double, double, double, int, int)>()
                                    {
                                        ("zzzzz",1000.0,500.0,80.0,2000,1,2),
                                        ("150х35_14Вт_ip20",150.0,150.0,35.0, 2000,1,1),
                                        ("AOT.OPL 118",660.0, 106.0, 85.0, 2000, 1, 2),
                                        ("AOT.OPL 136", 1270.0, 106.0, 85.0, 2000, 1, 2),
                                        ("AOT.OPL 218", 665.0, 190.0, 85.0, 2000, 1, 2),
                                        ("AOT.OPL 236", 1270.0, 190.0, 85.0, 2000,1,2),
                                        ("AOT.OPL 258", 1570.0, 190.0, 85.0, 2000, 1, 2),
                                        ("AOT.OPL 418", 640.0, 640.0, 85.0, 2000, 1, 2),
                                        ("150К", 200.0, 200.0, 150.0, 2000, 1, 2),
                                    };

            /// <summary>
            /// Reads every lighting fixture type whose family is not work-plane based. Sizes come
            /// from the ADSK_ length, width and height parameters, else "b" and "a" for length and
            /// width, else the bounding box. Any size still zero is taken from the matching
            /// svetParams row, and lumen, lamp count and dirLen always come from that row. Types
            /// whose length is still zero are dropped.
            /// </summary>
            public static List<SvetData> GetAllSvetData(Document doc)
            {
                List<FamilySymbol> fsSvets = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_LightingFixtures).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(x => x.Family.FamilyPlacementType != FamilyPlacementType.WorkPlaneBased).ToList();

                List<SvetData> result = fsSvets.Select(x => {
                    Helper.CSetGetParams.GetParamValue(x, "ADSK_Размер_Длина", out double Lenght, true);
                    Helper.CSetGetParams.GetParamValue(x, "ADSK_Размер_Ширина", out double Width, true);
                    Helper.CSetGetParams.GetParamValue(x, "ADSK_Размер_Высота", out double Height, true);
                    if (Helper.Eqq(Lenght,0.0,0.0001)) {
                        Helper.CSetGetParams.GetParamValue(x, "b", out Lenght, true);
                        Helper.CSetGetParams.GetParamValue(x, "a", out Width, true);
                    }
                    if (Helper.Eqq(Lenght,0.0,0.0001))
                    {
                        (double h, double w, double d) = CGeometry.GetHWByBBox(x);
                        Lenght = d; Width = w; Height = h;
                    }

                    SvetData res = new SvetData();
                    res.fsSvet = x;
                    res.famSymbName = x.Name;
                    int qq = svetParams.FindIndex(z => z.Item1 == res.famSymbName);
                    if (qq == -1) qq = 0;

                    if (!Helper.Eqq(Lenght,0.0,0.0001)) res.len_mm = Lenght * GSmartConsts.ft2mm; else if (qq != -1) res.len_mm = svetParams[qq].Item2;
                    if (!Helper.Eqq(Width,0.0,0.0001)) res.width_mm = Width * GSmartConsts.ft2mm; else if (qq != -1) res.width_mm = svetParams[qq].Item3;
                    if (!Helper.Eqq(Height,0.0,0.0001)) res.tolschina_mm = Height * GSmartConsts.ft2mm; else if (qq != -1) res.tolschina_mm = svetParams[qq].Item4;

                    res.oneLampLumen = 2000.0;
                    res.nKolichLamp = 1;
                    if (qq != -1) res.dirLen = svetParams[qq].Item7; else res.dirLen = 1;
                    if (qq != -1)
                    {
                        res.oneLampLumen = svetParams[qq].Item5;
                        res.nKolichLamp = svetParams[qq].Item6;
                        res.dirLen = svetParams[qq].Item7;
                    }
                    return res;

                }).Where(x =>
               {
                   return !Helper.Eqq(x.len_mm, 0.0, 0.0001);
               }).ToList();
               

                return result;
            }
        }

        /// <summary>
        /// A socket type with its depth, width and height in mm, read from its family symbol.
        /// </summary>
        public class RozData
        {
            public FamilySymbol fsRoz;
            public string famSymbName;
            public double len_glub_mm;
            public double width_mm;
            public double oneLampLumen;
            public int nKolichLamp;
            public double hhRoz_mm;
            public int dirSvetLen;

            public XYZ dirRozVnutrRoom;

            /// <summary>
            /// Every electrical fixture type is kept. Height and width come from the ADSK_
            /// parameters, else "Высота" and "Ширина", else the bounding box; depth is read from
            /// ADSK_Размер_Глубина only.
            /// </summary>
            public static List<RozData> GetAllRozData(Document doc)
            {
                List<FamilySymbol> fsRozs = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_ElectricalFixtures).Cast<FamilySymbol>().ToList();

                List<RozData> result = fsRozs.Select(x =>
                {
                    Helper.CSetGetParams.GetParamValue(x, "ADSK_Размер_Высота", out double Height, true);
                    Helper.CSetGetParams.GetParamValue(x, "ADSK_Размер_Ширина", out double Width, true);
                    Helper.CSetGetParams.GetParamValue(x, "ADSK_Размер_Глубина", out double Depth, true);
                    if (Helper.Eqq(Height,0.0, 0.0001)) {Helper.CSetGetParams.GetParamValue(x, "Высота", out Height, true); Helper.CSetGetParams.GetParamValue(x, "Ширина", out Width, true);}
                    if (Helper.Eqq(Height,0.0,0.0001))
                    {
                        (double h, double w, double d) = CGeometry.GetHWByBBox(x);
                        Width = w; Height = h;
                    }

                    RozData res = new RozData();
                    res.fsRoz = x;
                    res.famSymbName = x.Name;
                    res.len_glub_mm = Depth * GSmartConsts.ft2mm;
                    res.hhRoz_mm = Height * GSmartConsts.ft2mm;
                    res.width_mm = Width * GSmartConsts.ft2mm;

                    return res;

                }).ToList();


                return result;
            }
        }

        /// <summary>
        /// Places fixtures space by space, each in its own committed transaction, so spaces
        /// finished before a failure keep their fixtures. Returns 0.
        /// </summary>
        private int PlaceSvetilniki(Document doc, SvetRozRasstData svrd)
        {
            foreach (SpaceData spaceData in svrd.spsData)
            {
                Space sp = spaceData.space;

                // For a rectangle, Item1 is the X extent and Item2 the Y extent of the space in
                // mm, and Item3 its top-left corner.
                var xx = GetSpaceSides(sp);
                var shirinaProem = xx.Item1;
                var dlinaProem = xx.Item2;
                var leftTop = xx.Item3;
                
                var ceiling = GetSpaceCeilingFaceAndRef(doc, sp);

                // Passes the GetSpaceSides lengths in mm and the ceiling height converted to mm. Mode 1
                // takes the height above the work plane from the fixture height alone, so the
                // ceiling height is not used in the count.
                int countSvetilnikov = GetCountSvetilnikov(1, shirinaProem, dlinaProem, ceiling.Item1 * GSmartConsts.ft2mm, spaceData.otragPol, spaceData.otragSteny, spaceData.otragPotolok, spaceData.svetheight_mm, spaceData.rabPlane_mm, spaceData.koefZap, spaceData.normatOsvesch, spaceData.svetData.oneLampLumen);

                
                // Space and fixture sizes go back to feet so the grid points share model units;
                // the points lie at Z 0 at the centres of equal cells.
                List<XYZ> pnts = PrepPoints4Svet(countSvetilnikov, shirinaProem / GSmartConsts.ft2mm, dlinaProem / GSmartConsts.ft2mm, leftTop, spaceData.svetData.len_mm / GSmartConsts.ft2mm, spaceData.svetData.width_mm / GSmartConsts.ft2mm);
                // Non-hosted fixtures stand at the level's elevation plus the fixture height from
                // the grid, converted from mm.
                double vysotaNadZemlej = spaceData.levelElev + (spaceData.svetheight_mm / GSmartConsts.ft2mm);
                var origShifts = pnts.ConvertAll(x=> new XYZ(x.X,x.Y,vysotaNadZemlej));

                // The symbol is looked up again by family and type name. Work-plane-based types
                // are hosted on the ceiling face found above the space, with their length along X
                // or Y from dirLen.
                FamilySymbol fs = Helper.GetFamilySymbol(doc, spaceData.svetData.fsSvet.FamilyName, spaceData.svetData.famSymbName, "");

                bool workPlaneBased = fs.Family.FamilyPlacementType == FamilyPlacementType.WorkPlaneBased;

                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    // A family symbol must be active before instances of it are created.
                    fs.Activate();
                  
                    if (!workPlaneBased)
                    {
                        foreach (XYZ xyz in origShifts)
                        {
                            FamilyInstance instance = doc.Create.NewFamilyInstance(xyz, fs, StructuralType.NonStructural);
                        }
                    }
                    else
                    {
                        XYZ dirForSvetLen = spaceData.svetData.dirLen == 1 ? XYZ.BasisX : XYZ.BasisY;
                        foreach(XYZ xyz in pnts)
                        {
                            FamilyInstance instance = doc.Create.NewFamilyInstance(ceiling.Item3, xyz, dirForSvetLen, fs);
                        }
                    }
                    t.Commit();
                }
            }
            return 0;
        }

        /// <summary>
        /// One side of a space's bounding rectangle and the door and window spans lying on it, in
        /// feet.
        /// </summary>
        public class WallLine
        {
            public XYZ p1;
            public XYZ p2;
            public double len;
            public int dir = 0; // 1 -> x;  2 -> y

            /// <summary>
            /// True when p0, flattened to Z 0, lies on the infinite line through the side; the test
            /// is a cross product that is zero within 0.001.
            /// </summary>
            public bool IsInLine(XYZ p0)
            {
                XYZ vecA = p2 - p1;
                XYZ vecB = new XYZ(p0.X, p0.Y, 0.0) - p1;
                Autodesk.Revit.DB.XYZ linearVector = vecA.CrossProduct(vecB);

                return Helper.Eqq(linearVector, XYZ.Zero, 0.001);
            }

            /// <summary>
            /// Puts a span on one side. Of the sides not perpendicular to the span, two for an
            /// axis-aligned span, it takes the one whose midpoint is nearer the span's; comparing
            /// end-point sums doubles both distances alike. The span is added only when both ends
            /// lie strictly between the side's ends on its axis. It is flattened onto that side but
            /// keeps its Z values.
            /// </summary>
            public static bool AddWinDoorIntoWallLine(List<WallLine> wallLines, XYZ p01, XYZ p02)
            {
                bool hasCreate = false;
                {
                    List<WallLine> iswList = wallLines.FindAll(x => !Helper.Eqq((x.p2 - x.p1).DotProduct(p02-p01), 0.0, 0.0001));
                    // Example: top side from (0,6) to (10,6), bottom side from (10,0) to (0,0),
                    // span from (3,0.2) to (5,0.2). The sums compare (10,12) and (10,0) with
                    // (8,0.4), so the bottom side wins and the span is stored at Y 0 from X 3 to
                    // 5.
                    if ((iswList[0].p1 + ( iswList[0].p2)).DistanceTo(p01 + p02) < (iswList[1].p1 + iswList[1].p2).DistanceTo(p01 + p02))
                    {
                        if (iswList[0].dir == 1)
                        {
                            // A product below zero means the coordinate lies strictly between the
                            // side's two ends, so an end exactly at a corner fails the test.
                            if (((p01.X - iswList[0].p1.X) * (p01.X - iswList[0].p2.X) < 0.0) && ((p02.X - iswList[0].p1.X) * (p02.X - iswList[0].p2.X) < 0.0))
                            {
                                iswList[0].windows_doors.Add((new XYZ(p01.X, iswList[0].p1.Y, p01.Z), new XYZ(p02.X, iswList[0].p1.Y, p02.Z)));
                                hasCreate = true;
                            }
                        }
                        else
                        {
                            if (((p01.Y - iswList[0].p1.Y) * (p01.Y - iswList[0].p2.Y) < 0.0) && ((p02.Y - iswList[0].p1.Y) * (p02.Y - iswList[0].p2.Y) < 0.0))
                            {
                                iswList[0].windows_doors.Add((new XYZ(iswList[0].p1.X, p01.Y, p01.Z), new XYZ(iswList[0].p1.X, p02.Y, p02.Z)));
                                hasCreate = true;
                            }
                        }
                    }
                    else
                    {
                        if (iswList[1].dir == 1)
                        {
                            if (((p01.X - iswList[1].p1.X) * (p01.X - iswList[1].p2.X) < 0.0) && ((p02.X - iswList[1].p1.X) * (p02.X - iswList[1].p2.X) < 0.0))
                            {
                                iswList[1].windows_doors.Add((new XYZ(p01.X, iswList[1].p1.Y, p01.Z), new XYZ(p02.X, iswList[1].p1.Y, p02.Z)));
                                hasCreate = true;
                            }
                        }
                        else
                        {
                            if (((p01.Y - iswList[1].p1.Y) * (p01.Y - iswList[1].p2.Y) < 0.0) && ((p02.Y - iswList[1].p1.Y) * (p02.Y - iswList[1].p2.Y) < 0.0))
                            {
                                iswList[1].windows_doors.Add((new XYZ(iswList[1].p1.X, p01.Y, p01.Z), new XYZ(iswList[1].p1.X, p02.Y, p02.Z)));
                                hasCreate = true;
                            }
                        }
                    }
                }
                return hasCreate;
            }
            /// <summary>
            /// After GetWallProfile these spans are ordered along the side's direction and widened.
            /// </summary>
            public List<(XYZ, XYZ)> windows_doors = new List<(XYZ, XYZ)>();
        }

        /// <summary>
        /// The layout choice and the per-space inputs handed to the placing methods.
        /// </summary>
        public class SvetRozRasstData
        {
            public int tipRasstSvet;
            public List<SpaceData> spsData;
        }

        /// <summary>
        /// Splits the space into cellsX by cellsY equal cells and puts one point at the centre of
        /// each, row by row from the top, left to right. Fit counts use the fixture size plus 0.5
        /// ft. The number of points is cellsX·cellsY, which can exceed N.
        /// </summary>
        public static List<XYZ> PrepPoints4Svet(int N, double spaceSizeX, double spaceSizeY, XYZ lefttop, double svSizeX, double svSizeY)
        {
            List<XYZ> res = new List<XYZ>();
            GridCounts grid;

            grid.nx = (int)Math.Floor(spaceSizeX / (svSizeX + 0.5));
            grid.ny = (int)Math.Floor(spaceSizeY / (svSizeY + 0.5));

            (int cellsX, int cellsY) = ChooseGrid(N, ref grid);

            double DeltaY = spaceSizeY / cellsY - svSizeY;
            double DeltaX = spaceSizeX / cellsX - svSizeX;
            // The start row is one cell above the first, so the first subtraction leaves the top
            // minus half a cell height; X likewise starts at left plus half a cell width. A 20 ft
            // width in 4 columns gives X at left plus 2.5, 7.5, 12.5 and 17.5.
            double yy = lefttop.Y - DeltaY / 2 - svSizeY / 2 + DeltaY + svSizeY;
            double xx = 0;
            for (int ii = 0; ii < cellsY; ii++)
            {
                yy -= DeltaY + svSizeY;
                xx = lefttop.X + DeltaX / 2 + svSizeX / 2 - DeltaX - svSizeX;
                for (int jj = 0; jj < cellsX; jj++)
                {
                    xx += DeltaX + svSizeX;
                    res.Add(new XYZ(xx, yy, 0.0));
                }
            }
            return res;
        }

        /// <summary>
        /// Places sockets space by space along the clockwise perimeter of the bounding rectangle
        /// from GetWallProfile, stepping by the interval and moving off door and window spans.
        /// </summary>
        private void PlaceRozetki(Document doc, SvetRozRasstData svrd)
        {
            DocContext context;
            context.doc = doc;
            foreach (SpaceData spaceData in svrd.spsData)
            {
                var profil = GetWallProfile(spaceData.space, ref context);

                List<WallLine> windows = profil.Item1;
                double tempIntervalM = spaceData.rozInterval_mm / GSmartConsts.ft2mm;
                // A cleared, zero or negative interval takes the default of 3000 mm, as
                // FormRasstRoz does for an unset one, so the steps below always advance.
                if (tempIntervalM < FSKParams.min_double) tempIntervalM = 3000 / GSmartConsts.ft2mm;
                // Sockets sit at the level's elevation plus the shift from the grid.
                double RozHeight = spaceData.rozSmeschenie_mm/GSmartConsts.ft2mm + spaceData.levelHeight;


                // Spans become intervals of distance along the perimeter from the top-left corner:
                // the X offset on the top side, the top length plus the drop from the top on the
                // right side, and so on. In a 10 by 6 rectangle, a bottom span stored from X 8 to
                // 7 becomes 18 to 19.
                List<(double, double)> zapret = new List<(double, double)>();
                windows[0].windows_doors.ForEach(x => zapret.Add((x.Item1.X - windows[0].p1.X, x.Item2.X - windows[0].p1.X)));
                double len1 = windows[0].len;
                windows[1].windows_doors.ForEach(x => zapret.Add((len1 + (windows[1].p1.Y - x.Item1.Y), len1 + (windows[1].p1.Y - x.Item2.Y))));
                len1 += windows[1].len;
                windows[2].windows_doors.ForEach(x => zapret.Add((len1 + (windows[2].p1.X - x.Item1.X), len1 + (windows[2].p1.X - x.Item2.X))));
                len1 += windows[2].len;
                windows[3].windows_doors.ForEach(x => zapret.Add((len1 - (windows[3].p1.Y - x.Item1.Y), len1 - (windows[3].p1.Y - x.Item2.Y))));

                // Total perimeter; stepping stops once the next step would pass it.
                double kk_max = windows[0].len + windows[1].len + windows[2].len + windows[3].len;
                //calc points
                List<double> pvalues = new List<double>();
                double xx = 0;
                while (true)
                {
                    xx += tempIntervalM;

                    if (xx > kk_max) break;

                    // A step inside a forbidden interval moves to its nearer end, or to the far
                    // end when the near end equals the previous point. With interval 3 and an
                    // interval (5.5, 7), the step at 6 moves back to 5.5 and the next lands at
                    // 8.5. The walk continues from the moved value, and the first socket sits one
                    // interval from the corner, not at it.
                    int uzelFind = zapret.FindIndex(x => x.Item1 < xx && xx < x.Item2);

                    if (uzelFind != -1)
                    {
                        var valBP = zapret[uzelFind];
                        if ((xx - valBP.Item1) < (valBP.Item2 - xx) && !Helper.Eqq(valBP.Item1,(xx - tempIntervalM),0.0001)) xx = valBP.Item1;
                        else xx = valBP.Item2;
                    }
                    pvalues.Add(xx);
                }

                List<(XYZ, XYZ)> pvalues2 = new List<(XYZ, XYZ)>();
                foreach (double paramX in pvalues)
                {
                    XYZ leftB = null;
                    XYZ dir20 = null;
                    // Each distance maps to a point on its side and to the direction facing into
                    // the space: −Y on the top side, −X on the right, +Y on the bottom and +X on
                    // the left. A distance equal to a side's end goes to the next side.
                    if (paramX < windows[0].len)
                    {
                        leftB = windows[0].p1 + (windows[0].p2 - windows[0].p1).Normalize() * paramX;
                dir20 = -XYZ.BasisY;
                    }
                    else if (paramX < windows[0].len + windows[1].len)
                    {
                        leftB = windows[1].p1 + (windows[1].p2 - windows[1].p1).Normalize() * (paramX - windows[0].len);
                dir20 = -XYZ.BasisX;
                    }
                    else if (paramX < windows[0].len + windows[1].len + windows[2].len)
                    {
                        leftB = windows[2].p1 + (windows[2].p2 - windows[2].p1).Normalize() * (paramX - windows[0].len - windows[1].len);
                dir20 = XYZ.BasisY;
                    }
                    else {
                        leftB = windows[3].p1 + (windows[3].p2 - windows[3].p1).Normalize() * (paramX - windows[0].len - windows[1].len - windows[2].len);
                dir20 = XYZ.BasisX;
                    }
                    pvalues2.Add((new XYZ(leftB.X, leftB.Y, RozHeight), dir20));
                }



                FamilySymbol fs = spaceData.rozData.fsRoz;

                bool workPlaneBased = fs.Family.FamilyPlacementType == FamilyPlacementType.WorkPlaneBased;

                List<(Face, Reference)> backFaces2 = new List<(Face, Reference)>();
                if (workPlaneBased)
                {
                    // Wall faces are searched with rays from the space's point raised to the
                    // socket shift. GetWallFaceRef returns an empty list only when the document
                    // has no 3D view, which ends the method and leaves later spaces without
                    // sockets.
                    backFaces2 = GetWallFaceRef(context.doc, GetInternalPoint(spaceData.space, spaceData.rozSmeschenie_mm / GSmartConsts.ft2mm));

                    if(backFaces2.Count==0)
                    {
                        MessageBox.Show("Не найдены плоскости стен");
                        return;
                    }
                }

                // One Transaction object is started and committed again for each step.
                using (Transaction t = new Transaction(context.doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    foreach ((XYZ, XYZ) pvalE2 in pvalues2)
                    {
                        if (!workPlaneBased)
                        {
                            // Non-hosted sockets are created and committed, then turned in a
                            // second transaction so their Y axis points along the inward
                            // direction.
                            t.Start();
                            if (!fs.IsActive) fs.Activate();
                            FamilyInstance fi = context.doc.Create.NewFamilyInstance(pvalE2.Item1, fs, StructuralType.NonStructural);
                            t.Commit();

                            t.Start();
                            Helper.RotateElementDir2Dir(context.doc, fi, fi.GetTransform().Origin, fi.GetTransform().BasisY, pvalE2.Item2);
                            t.Commit();
                        }
                        else
                        {
                            (Face, Reference) backFace = (null, null);
                            XYZ normalF = null;

                            // GetWallFaceRef returns faces in ray order +Y, +X, −Y, −X, so a
                            // top-side socket, facing −Y, takes the face hit by the +Y ray;
                            // normalF is the reference direction along that face.
                            if (Helper.Eqq(pvalE2.Item2, -XYZ.BasisY, 0.001))
                            {
                                backFace = backFaces2[0];
                                normalF = XYZ.BasisX;
                            }
                            if (Helper.Eqq(pvalE2.Item2, -XYZ.BasisX, 0.001))
                            {
                                backFace = backFaces2[1];
                                normalF = -XYZ.BasisY;
                            }
                            if (Helper.Eqq(pvalE2.Item2, XYZ.BasisY, 0.001))
                            {
                                backFace = backFaces2[2];
                                normalF = -XYZ.BasisX;
                            }
                            if (Helper.Eqq(pvalE2.Item2, XYZ.BasisX, 0.001))
                            {
                                backFace = backFaces2[3];
                                normalF = XYZ.BasisY;
                            }

                            // When no wall was found in that direction, the socket is left out.
                            if (backFace.Item2 == null) continue;

                            XYZ p12 = pvalE2.Item1;
                            // A linked wall's face is in the link's coordinates: the point is taken
                            // into them, and the face normal out of them, by the link's transform.
                            RevitLinkInstance faceLink = context.doc.GetElement(backFace.Item2.ElementId) as RevitLinkInstance;
                            Transform linkTr = faceLink == null ? Transform.Identity : faceLink.GetTotalTransform();
                            // A point that does not project onto the face is skipped; the
                            // projection is used only for this test.
                            IntersectionResult resb0 = backFace.Item1.Project(linkTr.Inverse.OfPoint(p12));

                            if (resb0 == null) continue;

                            FamilyInstance fi33 = null;
                            // A failed creation is rolled back and that socket is skipped.
                            try
                            {
                                t.Start();
                                if (!fs.IsActive) fs.Activate();
                                fi33 = context.doc.Create.NewFamilyInstance(backFace.Item2, p12, normalF, fs);
                                t.Commit();
                            }
                            catch
                            {
                                t.RollBack();
                                continue;
                            }

                            // Face normal at UV (0,0), taken into host coordinates for a linked
                            // wall.
                            XYZ normal22 = linkTr.OfVector(backFace.Item1.ComputeNormal(new UV(0, 0)));

                            // A 3D view exists here, since GetWallFaceRef found faces through one;
                            // the socket's bounding box is read in it.
                            View3D vv = new FilteredElementCollector(context.doc)
            .OfClass(typeof(View3D))
            .Cast<View3D>()
            .Where(v => !v.IsTemplate && v.IsPerspective == false)
            .FirstOrDefault();

                            BoundingBoxXYZ bbxz = fi33.get_BoundingBox(vv);
                            XYZ minXZ33 = null;
                            XYZ maxXZ33 = null;


                            // For an axis-aligned normal, the box is cut down to the tenth of its
                            // depth on the side the normal points to. A box from Y 5.8 to 6.0 with
                            // normal −Y is checked from 5.8 to 5.82.
                            if (Helper.Eqq(normal22, -XYZ.BasisY, 0.001))
                            {
                                double hhxx = Math.Abs(bbxz.Min.Y - bbxz.Max.Y);
                                minXZ33 = bbxz.Min;
                                maxXZ33 = bbxz.Max + normal22 * hhxx * 0.9;
                            }
                            else if (Helper.Eqq(normal22, XYZ.BasisY, 0.001))
                            {
                                double hhxx = Math.Abs(bbxz.Min.Y - bbxz.Max.Y);
                                minXZ33 = bbxz.Min + normal22 * hhxx * 0.9;
                                maxXZ33 = bbxz.Max;
                            }
                            else if (Helper.Eqq(normal22, -XYZ.BasisX, 0.001))
                            {
                                double hhxx = Math.Abs(bbxz.Min.X - bbxz.Max.X);
                                minXZ33 = bbxz.Min;
                                maxXZ33 = bbxz.Max + normal22 * hhxx * 0.9;
                            }
                            else if (Helper.Eqq(normal22, XYZ.BasisX, 0.001))
                            {
                                double hhxx = Math.Abs(bbxz.Min.X - bbxz.Max.X);
                                minXZ33 = bbxz.Min + normal22 * hhxx * 0.9;
                                maxXZ33 = bbxz.Max;
                            }

                            // The rectangle's corners come from the top side's start and the right
                            // side's end. Both corners of the cut box must lie strictly inside it,
                            // or the socket is deleted in its own transaction.
                            double xx1 = profil.Item1[0].p1.X;
                            double xx2 = profil.Item1[1].p2.X;
                            double yy1 = profil.Item1[0].p1.Y;
                            double yy2 = profil.Item1[1].p2.Y;
                            bool checkFi = (xx1 < minXZ33.X && minXZ33.X < xx2 && yy2 < minXZ33.Y && minXZ33.Y < yy1 && xx1 < maxXZ33.X && maxXZ33.X < xx2 && yy2 < maxXZ33.Y && maxXZ33.Y < yy1);
                            if (!checkFi)
                            {
                                using (Transaction tDel = new Transaction(context.doc, Guid.NewGuid().GetHashCode().ToString()))
                                {
                                    tDel.Start();
                                    context.doc.Delete(fi33.Id);
                                    tDel.Commit();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Casts horizontal rays from pOrig toward +Y, +X, −Y and −X, in that order, against walls
        /// in the host and in links, in the first non-template orthographic 3D view. For each hit
        /// it keeps the first face of the wall whose projection distance from pOrig equals the
        /// hit's proximity within 0.0001 ft. A miss or an unmatched hit adds (null, null), so the
        /// list has four entries unless there is no 3D view.
        /// </summary>
        public static List<(Face, Reference)> GetWallFaceRef(Document doc, XYZ pOrig)
        {
            List<(Face, Reference)> ff = new List<(Face, Reference)>();
            View3D vv = new FilteredElementCollector(doc)
.OfClass(typeof(View3D))
.Cast<View3D>()
.Where(v => !v.IsTemplate && v.IsPerspective == false)
.FirstOrDefault();

            if (vv == null)
            {
                MessageBox.Show("В проекте " + doc.PathName + " должен быть хотя бы один 3D вид");
                return ff;
            }
            ReferenceIntersector aa1 = new ReferenceIntersector(new ElementCategoryFilter(BuiltInCategory.OST_Walls), FindReferenceTarget.All, vv); aa1.FindReferencesInRevitLinks = true;
            List<XYZ> dirXYZ = new List<XYZ>();
            dirXYZ.Add(XYZ.BasisY);
            dirXYZ.Add(XYZ.BasisX);
            dirXYZ.Add(-XYZ.BasisY);
            dirXYZ.Add(-XYZ.BasisX);
            foreach (XYZ dir in dirXYZ)
            {
                ReferenceWithContext ref3 = aa1.FindNearest(pOrig, dir);
                if (ref3 == null)
                {
                    ff.Add((null, null));
                    continue;
                }
                else
                {
                    Reference ref4 = ref3.GetReference();
                    // The cast yields a link instance only when the hit wall lives in a linked
                    // model. A wall in the host model gives null here and is read from the host
                    // itself by the reference's own element id.
                    var r11 = doc.GetElement(ref4.ElementId) as RevitLinkInstance;
                    Transform linkTr = r11 == null ? Transform.Identity : r11.GetTotalTransform();
                    Document dc11 = r11 == null ? doc : r11.GetLinkDocument();
                    Wall wl = dc11.GetElement(r11 == null ? ref4.ElementId : ref4.LinkedElementId) as Wall;
                    Options opt = new Options();
                    opt.ComputeReferences = true;

                    List<(Face, Reference)> wEdges2 = new List<(Face, Reference)>();

                    GeometryElement ge3 = wl.get_Geometry(opt);
                    foreach (GeometryObject gob in ge3)
                    {
                        Solid sol = gob as Solid;
                        if (null != sol)
                        {
                            foreach (Face fc in sol.Faces)
                            {
                                if (fc.Reference != null)
                                {

                                    Reference rr11 = r11 == null ? fc.Reference : fc.Reference.CreateLinkReference(r11);
                                    wEdges2.Add((fc, rr11));
                                }
                            }
                        }
                    }

                    // Proximity is the distance from pOrig to the hit, and it picks out the face
                    // the ray struck among all the wall's faces.
                    double prox22 = ref3.Proximity;
                    int flagFnd22 = 0;
                    foreach ((Face, Reference) ws in wEdges2)
                    {
                        // Wall geometry is read from the link document in link coordinates, so the
                        // point is taken into them by the inverse of the link's transform (its
                        // offset and rotation) before projecting.
                        IntersectionResult resb33 = ws.Item1.Project(linkTr.Inverse.OfPoint(pOrig));
                        if (resb33 != null)
                        {
                            if (Helper.Eqq(resb33.Distance,prox22,0.0001))
                            {
                                ff.Add(ws);
                                flagFnd22 = 1;
                                break;
                            }
                        }
                    }
                    if (flagFnd22 == 0) ff.Add((null, null));
                }
            }
            return ff;
        }

        /// <summary>
        /// Opens the template at FSKPaths.path_FSK_Template on every run. It copies the lookup
        /// schedule when no schedule of that name exists, and copies from the template the
        /// parameter elements for any of the five TaldeNix parameters the document lacks. Names the
        /// template does not hold are not copied.
        /// </summary>
        private void CheckCreateParams(UIDocument uiDoc)
        {
            Document document = uiDoc.Document;
            Document template = document.Application.OpenDocumentFile(FSKPaths.path_FSK_Template);

            List<string> scheduleNames = new FilteredElementCollector(document).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Select(x => x.Name).ToList();
            if (!scheduleNames.Contains(spravNormOsvesch)) ImportSpecFromTemplate(document, template, spravNormOsvesch);

            List<string> missingParams = new List<string>();
            if (!ParameterManager.CheckParam(document, "TaldeNix.Тип светильника")) missingParams.Add("TaldeNix.Тип светильника");
            if (!ParameterManager.CheckParam(document, "TaldeNix.Коэффициент запаса")) missingParams.Add("TaldeNix.Коэффициент запаса");
            if (!ParameterManager.CheckParam(document, "TaldeNix.Тип розетки")) missingParams.Add("TaldeNix.Тип розетки");
            if (!ParameterManager.CheckParam(document, "TaldeNix.Интервал")) missingParams.Add("TaldeNix.Интервал");
            if (!ParameterManager.CheckParam(document, "TaldeNix.Исходная интенсивность")) missingParams.Add("TaldeNix.Исходная интенсивность");
            if (missingParams.Count == 0) return;

            List<ParameterElement> templateParams = new FilteredElementCollector(template).OfClass(typeof(ParameterElement)).Cast<ParameterElement>().ToList();
            // Template parameters are matched by element name.
            ICollection<ElementId> idsToCopy = templateParams.Where(x => missingParams.Contains(x.Name)).Select(x => x.Id).ToList();

            using (Transaction t = new Transaction(document, Guid.NewGuid().GetHashCode().ToString()))
            {
                t.Start();
                ElementTransformUtils.CopyElements(template, idsToCopy, document, null, new CopyPasteOptions());
                t.Commit();
            }
        }

        /// <summary>
        /// Copies every schedule named sKey from the source in one transaction; when there is none,
        /// nothing happens.
        /// </summary>
        private void ImportSpecFromTemplate(Document targetDocument, Document sourceDocument, string sKey)
        {
            IList<ElementId> scheduleIds = new FilteredElementCollector(sourceDocument).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Where(x => x.Name == sKey).Select(x => x.Id).ToList();
            if (scheduleIds.Count > 0)
            {
                using (Transaction t = new Transaction(targetDocument, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    ElementTransformUtils.CopyElements(sourceDocument, scheduleIds, targetDocument, Transform.Identity, new CopyPasteOptions());
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// For each room of each linked document whose area exceeds minArea and whose level lies at
        /// the given height, returns its internal point in host coordinates, the room, and 0.
        /// </summary>
        public List<(XYZ, Room, double)> GetLinkRoomsDatas(Document doc, double height)
        {
            List<(XYZ, Room, double)> aa = new List<(XYZ, Room, double)>();
            List<Document> linkDocs = Tools.GetLinkedDocuments(doc);
            foreach (var central in linkDocs)
            {
                // The link instance's transform takes the link's points and levels into host
                // coordinates.
                RevitLinkInstance li = new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().FirstOrDefault(x => x.GetLinkDocument()?.PathName == central.PathName);
                // A linked document with no matching instance is read with the identity transform.
                Transform linkTr = li == null ? Transform.Identity : li.GetTotalTransform();
                var collector = new FilteredElementCollector(central);
                var items = collector.OfClass(typeof(SpatialElement)).Cast<SpatialElement>().ToList();
                // Only the Z of the transform's origin is added to the room's level elevation
                // before it is compared with the height.
                List<Room> roomsOnView = items.FindAll(x => x is Room).Cast<Room>().ToList().FindAll(x => x.Area > minArea && Math.Abs(x.Level.Elevation + linkTr.Origin.Z - height) < 0.1);
                XYZ xx = XYZ.Zero;
                foreach (Room room in roomsOnView)
                {
                    int w = 0;
                    XYZ ref1 = linkTr.OfPoint(GetRoomInternalPoint(room));
                    aa.Add((ref1 + xx, room, w));
                }
            }
            return aa;
        }

        /// <summary>
        /// Raises the room's location point by InternalPointZ, so the point lies slightly above it.
        /// </summary>
        public static XYZ GetRoomInternalPoint(Room room)
        {
            LocationPoint spLocPt = (LocationPoint)room.Location;
            XYZ midpointLocPt = new XYZ(spLocPt.Point.X, spLocPt.Point.Y, spLocPt.Point.Z + InternalPointZ);
            return midpointLocPt;
        }

        /// <summary>
        /// Same for any spatial element, except that a zz of zero or more replaces InternalPointZ
        /// as the rise; PlaceRozetki passes the socket shift in feet, and the default of -1 selects
        /// InternalPointZ.
        /// </summary>
        public static XYZ GetInternalPoint(SpatialElement spatElem, double zz = -1.0)
        {
            LocationPoint spLocPt = (LocationPoint)spatElem.Location;
            XYZ midpointLocPt = new XYZ(spLocPt.Point.X, spLocPt.Point.Y, spLocPt.Point.Z + (zz<0.0?InternalPointZ:zz));
            return midpointLocPt;
        }

        /// <summary>
        /// Casts a ray straight up from the space's point, raised by InternalPointZ, against floors
        /// and ceilings in the host and in links, in the first orthographic 3D view. It returns the
        /// hit's height above the location point, the face whose UV (0,0) point lies at that height
        /// within 0.0001 ft, and that face's reference. A ray starting 0.1 ft above a point at Z 0
        /// that hits 2.9 ft further up returns 3.0. With no 3D view or no hit it returns (0, null,
        /// null); with no matching face, the height comes back with a null face and reference.
        /// </summary>
        public static (double, Face, Reference) GetSpaceCeilingFaceAndRef(Document doc, Space sp)
        {
            var sppp = sp.Location as LocationPoint;
            View3D vv = new FilteredElementCollector(doc)
.OfClass(typeof(View3D))
.Cast<View3D>()
.Where(v => !v.IsTemplate && v.IsPerspective == false)
.FirstOrDefault();

            if (vv == null)
            {
               MessageBox.Show("В проекте " + doc.PathName + " должен быть хотя бы один 3D вид");
                return (0, null, null);
            }

            ElementCategoryFilter filterCeiling = new ElementCategoryFilter(BuiltInCategory.OST_Ceilings);
            ElementCategoryFilter filterFloor = new ElementCategoryFilter(BuiltInCategory.OST_Floors);
            LogicalOrFilter filterFloorOrCeiling = new LogicalOrFilter(filterFloor, filterCeiling);

            ReferenceIntersector aa1 = new ReferenceIntersector(filterFloorOrCeiling, FindReferenceTarget.All, vv);
            aa1.FindReferencesInRevitLinks = true;
            ReferenceWithContext ref3 = aa1.FindNearest(sppp.Point + (InternalPointZ * XYZ.BasisZ), XYZ.BasisZ);
            if (ref3 == null) return (0, null, null);
            Reference ref4 = ref3.GetReference();
            // This cast only yields a link instance when the nearest hit is an element inside a
            // linked model. A floor or ceiling in the host model gives null here and is read from
            // the host itself by the reference's own element id.
            var r11 = doc.GetElement(ref4.ElementId) as RevitLinkInstance;
            Document dc11 = r11 == null ? doc : r11.GetLinkDocument();
            CeilingAndFloor cfLink = dc11.GetElement(r11 == null ? ref4.ElementId : ref4.LinkedElementId) as CeilingAndFloor;
            Options opt = new Options();
            opt.ComputeReferences = true;

            List<(Face, Reference)> wEdges2 = new List<(Face, Reference)>();

            GeometryElement ge3 = cfLink.get_Geometry(opt);
            foreach (GeometryObject gob in ge3)
            {
                Solid sol = gob as Solid;
                if (null != sol)
                {
                    foreach (Face fc in sol.Faces)
                    {
                        if (fc.Reference != null)
                        {

                            Reference rr11 = r11 == null ? fc.Reference : fc.Reference.CreateLinkReference(r11);
                            wEdges2.Add((fc, rr11));
                        }
                    }
                }
            }


            double prox22 = ref3.Proximity + InternalPointZ;
            LocationPoint spLocPt = (LocationPoint)sp.Location;
            double hh2 = spLocPt.Point.Z + prox22;
            int flagFnd22 = wEdges2.FindIndex(x => Helper.Eqq(x.Item1.Evaluate(Autodesk.Revit.DB.UV.Zero).Z, hh2, 0.0001));
            Face fcc = null;
            Reference ankk = null;
            if (flagFnd22 != -1)
            {
                fcc = wEdges2[flagFnd22].Item1;
                ankk = wEdges2[flagFnd22].Item2;
            }
            return (prox22, fcc, ankk);
        }

        /// <summary>
        /// Height in feet by which points are raised above location points before containment tests
        /// and upward rays; shared by the room and space point helpers and the ceiling search.
        /// </summary>
        private static double InternalPointZ = 0.1;
    }
}
