/*
 * Reads levels, box and wire family instances, lighting fixtures and parameters from a Revit
 * document, then derives level colours and display names, load totals, cable data and voltage
 * drop. The static colour palette must be filled before GetLevels runs, and GetLevels refills the
 * two shared level lists on each call. Wires are passed around as tuples of (instance, id at one
 * end, id at the other end, int), and several routines walk them breadth-first from a start
 * element. Routes with no unvisited neighbour become the results, either as end elements or as
 * wire paths. The static Helper.parr field carries parameter results between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace TaldeNix
{
    public class PSHelper
    {
        /// <summary>
        /// Colour pairs indexed by GetLevels: Item1 colours a level that another level points to
        /// through GS_IdOrig, Item2 colours the levels that point to it. GetLevels reads element 0
        /// onward, so the list must be set and non-empty before that call.
        /// </summary>
        public static List<(System.Drawing.Color, System.Drawing.Color)> levColors = null;
        
        /// <summary>
        /// Filled by GetLevels with the same D_Level objects as levelsLowToHigh, in the opposite
        /// elevation order.
        /// </summary>
        public static List<D_Level> levelsHighToLow;
        public static List<D_Level> levelsLowToHigh;
        
        public static List<FamilyInstance> GetKorobkiOnLevel(Document doc, string revitLevName)
        {
            var f1 = new FilteredElementCollector(doc);
            // Keeps instances whose family name contains the given fragment and whose level's name
            // equals revitLevName. Matching is by name, so two levels that share a name both
            // match.
            var korobkis = f1.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where((x) =>
              {
                  bool is_korobka = x.Symbol.FamilyName.Contains("оробка");

                  if (is_korobka == false)
                      return false;

                  // Instances with no level are dropped here, before GetElement is asked for the
                  // level's name.
                  if (x.LevelId == ElementId.InvalidElementId)
                      return false;

                  return doc.GetElement(x.LevelId).Name == revitLevName;
              });

            return korobkis.ToList();
        }

        /// <summary> список уровней: сначала от верхнего к нижнему, потом от нижнего к верхнему
        /// 
        /// </summary>
        public static (List<D_Level>, List<D_Level>) GetLevels(Document doc)
        {
            // Builds one D_Level per Level element and reads its GS_IdOrig into OrigLevIdInt; the
            // bool result of that read is ignored.
            var filteredElementCollector = new FilteredElementCollector(doc);
            var mylevs = filteredElementCollector.OfClass(typeof(Level)).Cast<Level>().Select(
              (x) =>
              {
                  var l = new D_Level() { elev = x.Elevation, LevId = x.Id, LevName = x.Name, RevitLevel=x };
                  _ = Helper.CSetGetParams.GetParamValue(x, "GS_IdOrig", out l.OrigLevIdInt);

                  return l;
              }
              ).ToList();


            // Every GS_IdOrig value in the model. A level whose own id appears here is referenced
            // by at least one other level and is treated as a top level.
            var alllev_TopIds = mylevs.Select(x => x.OrigLevIdInt).ToList();

            int i = 0;

            // Сначала определим уникальные, т.к. к ним будут принадлежать любого рода вложенные
            // У уникальных -OrigLevIdInt - не заполнено
            foreach (var levret in mylevs)
            {
                // Each level starts white and keeps that colour unless one of the two passes below
                // assigns one.
                levret.color = System.Drawing.Color.White;

                if (alllev_TopIds.Contains(levret.LevId.IntegerValue))
                {
                    // Setting -1 takes top levels out of the second pass, which only handles
                    // positive OrigLevIdInt values.
                    levret.OrigLevIdInt = -1;
                    levret.color = levColors[i].Item1;
                    levret.colorIndex = i;
                    i++;

                    // Colours cycle through the palette. With 3 pairs and 4 top levels the indices
                    // are 0, 1, 2, 0.
                    if (i > levColors.Count - 1) i = 0;
                }
            }

            // теперь подчиненные
            // У них -OrigLevIdInt = id верхнего уровня
            // Ищем верхний уровень
            foreach (var levret in mylevs)
            {
                if (levret.OrigLevIdInt > 0)
                {
                    // A subordinate takes the Item2 colour from the pair of the level its
                    // GS_IdOrig names. If no level has that id, it stays white.
                    var uppLev = mylevs.Find(x => x.LevId.IntegerValue == levret.OrigLevIdInt);
                    if (uppLev != null)
                        levret.color = levColors[uppLev.colorIndex].Item2;
                }
            }

            levelsHighToLow = mylevs.OrderByDescending(x => x.elev).ToList();
            levelsLowToHigh = mylevs.OrderBy(x => x.elev).ToList();

            // The level at elevation 0 (within 0.0001 by Helper.Eqq) becomes "Уровень 1". Levels
            // above it count up and levels below it count down from -1. Elevations -3, 0, 3, 6
            // give the names -1, 1, 2, 3. With no zero level, LevNameInForm is left untouched.
            int defLevelIndex = levelsLowToHigh.FindIndex(x => Helper.Eqq( x.elev, 0, 0.0001));
            
            if (defLevelIndex != -1)
            {
                levelsLowToHigh[defLevelIndex].LevNameInForm = "Уровень 1";
                for (int n = defLevelIndex + 1; n < levelsLowToHigh.Count; n++)
                    levelsLowToHigh[n].LevNameInForm = "Уровень " + (n - defLevelIndex + 1);

                for (int n = defLevelIndex -1; n >= 0; --n)
                    levelsLowToHigh[n].LevNameInForm = "Уровень " + (n - defLevelIndex);

                // After renaming, the high-to-low list is rebuilt as an exact mirror of the
                // low-to-high list, so both orders agree even for equal elevations.
                levelsHighToLow = new List<D_Level>(levelsLowToHigh);
                levelsHighToLow.Reverse();
            }


            // The tuple order is low-to-high first, then high-to-low.
            return (levelsLowToHigh, levelsHighToLow);
        }

        public static List<ElementId> GetKNSOnLevel(Document doc, List<Element> elems, ElementId levelId)
        {
            // Uses the element's own LevelId. For cable trays and conduits without one, it falls
            // back to their ReferenceLevel instead.
            List<Element> el1 = elems
                .Where(x => {

                    var lev_id = x.LevelId;

                    if (lev_id == null || lev_id == ElementId.InvalidElementId)
                    {
                        if (x is CableTray cableTray)
                            lev_id = cableTray.ReferenceLevel.Id;
                        else
                        if (x is Conduit conduit)
                            lev_id = conduit.ReferenceLevel.Id;
                    }

                    return lev_id == levelId; }).ToList();


            // Drops cable trays that run straight up or down (X and Y of the direction near 0) and
            // are longer than 5000 after scaling by GSmartConsts.ft2mm. Every other element is
            // kept. The location is assumed to be a LocationCurve holding a Line.
            var el11 = el1.FindAll(x =>
            {
                var ct =x as CableTray;
                if (ct == null) return true;//это и не лоток тогда

                var l = ct.Location as LocationCurve;
                var line = l.Curve as Line;
                var p = line.Direction;

                // если спуск в центре здания
                if (Helper.Eqq(p.X, 0, 0.0001) && Helper.Eqq(p.Y, 0, 0.0001) && line.Length*GSmartConsts.ft2mm > 5000)
                    return false;


                return true;
            });
            
            return el11.Select(x => x.Id).ToList();
        }

        /// <summary>
        /// Compares LevelId when it is not null. Otherwise it falls back to the "Уровень"
        /// parameter, read through the shared Helper.parr field, so any earlier value held there is
        /// overwritten.
        /// </summary>
        public static bool isElemOnLevel(Element ee, Level level)
        {
            if (ee.LevelId != null)
                return ee.LevelId == level.Id;

            ElementId levelid = null;

            if (Helper.CSetGetParams.GetParamReadOnlyToo(ee, "Уровень", out Helper.parr))
                levelid = Helper.parr.AsElementId();

            var is_onlevel = levelid != null && levelid == level.Id;

            if (is_onlevel)
                return true;

            return false;
        }

        public static (int id1, int id2) GetBegEnd(Element prov)
        {
            // The begin and end element ids that a wire instance stores as integer parameters.
            Helper.CSetGetParams.GetParamValue(prov, "IdBegin", out int id1);
            Helper.CSetGetParams.GetParamValue(prov, "IdEnd", out int id2);
            return (id1, id2);
        }

        public static List<FamilyInstance> GetProvs4Point(Document doc, XYZ pp)
       {
            var pp1 = new XYZ(2,2,2);
            // The search box reaches 2/GSmartConsts.ft2mm from the point on every axis. This is
            // the same factor the code uses elsewhere to multiply lengths into millimetres.
            pp1 /= GSmartConsts.ft2mm;


            var outline1 = new Outline(pp -pp1, pp+pp1);
            var filter1 = new BoundingBoxIntersectsFilter(outline1);

            var collector1 = new FilteredElementCollector(doc);

            // Only instances whose bounding box meets the box and whose family name contains
            // "провод" are returned.
            return collector1.OfClass(typeof(FamilyInstance)).WherePasses(filter1).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName.Contains("провод")).ToList();
       }

        
        public static (string, string) ConvertSechWithPE(string sechWithPE)
        {
            // Splits on the first ")". The wire part is from index 2 up to that bracket, and the
            // PE part starts 4 characters after it. "N(3x2.5) + 1x1.5" gives "3x2.5" and "1x1.5".
            // A string with no ")" makes Substring throw.
            int i2 = sechWithPE.IndexOf(")");
            string wire = sechWithPE.Substring(2, i2 - 2);
            string PE = sechWithPE.Substring(i2 + 4);

            return (wire, PE);
        }

        // Тут для корраб этажки и ее работы
        public static List<FamilyInstance> AllProvs4KorobStojak(List<(FamilyInstance, int, int, int)> allModelProvs, FormData.RP.PSStoyak st)
        {
            // Ids of every element in the riser plus its rp element. Wires are looked up by these
            // ids, with end ids included.
            var mainmyelseids_int = st.myELSEs.Select(x=>x.ModelId_int).ToList();
            mainmyelseids_int.Add(st.rpMyELSE.ModelId_int);

            return ModelProvod.GetProvsWithBegEndIds(allModelProvs, mainmyelseids_int, withEndIds: true);
        }
        
        public static List<FamilyInstance> GetKorobLineProvs(List<(FamilyInstance, int, int, int)> allModelProvs, int id1, int id2)
        {
            var listprovs = new List<FamilyInstance>();

            // The element id2 supplies the line name, and id1 is what the matching boxes must hold
            // in GS_IdOrig.
            var kvartelewithLineName444 = RevitModel.doc.GetElement(new ElementId(id2));

            Helper.CSetGetParams.GetParamValue(kvartelewithLineName444, FSKParams.LookupParams.fskLineName, out string sline);

            var allkorobsWithAnyLineName = KorobsWithAnyLineName(RevitModel.doc);
            var sameLineFLs = KorobsWithLineNameAndRP(RevitModel.doc, allkorobsWithAnyLineName, sline, id1);

            // Sorts the boxes by the elevation of their level, bottom first. Each box must have a
            // level, because the cast result is used without a null check.
            sameLineFLs = sameLineFLs.OrderBy(x =>
            {
                var lev_id = x.LevelId;
                var lev = RevitModel.doc.GetElement(lev_id) as Autodesk.Revit.DB.Level;

                return lev.Elevation;
            }).ToList();


            // Chains the wires segment by segment. For boxes A, B, C it collects id1→A, then A→B,
            // then B→C.
            for (int i = 0; i < sameLineFLs.Count; ++i)
            {
                if (i == 0)
                    listprovs.AddRange(ModelProvod.GetProvsWithBegEndIds(allModelProvs, id1, sameLineFLs[0].Id.IntegerValue, withEndIds: true));
                else
                    listprovs.AddRange(ModelProvod.GetProvsWithBegEndIds(allModelProvs, sameLineFLs[i - 1].Id.IntegerValue, sameLineFLs[i].Id.IntegerValue, withEndIds: true));
            }

            return listprovs;
        }

        public static List<FamilyInstance> KorobsWithAnyLineName(Document doc)
        {
            var filteredElementCollector = new FilteredElementCollector(doc);
            var korobs44 = filteredElementCollector.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x =>
            {
                // A box counts only if MyELSE.isKorobka accepts it and its line name parameter is
                // not empty.
                if (MyELSE.isKorobka(x, false) == false) return false;
                _ = Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskLineName, out string ss2);
                return ss2 != "";
            }
          ).ToList();

            return korobs44;
        }

        public static List<FamilyInstance> KorobsWithLineNameAndRP(Document doc, List<FamilyInstance> KorobsWithAnyLineName, string sline, int rpid)
        {
            var l1 = KorobsWithAnyLineName.FindAll(x =>
            {
                _ = Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskLineName, out string ss2);

                Helper.CSetGetParams.GetParamValue(x, "GS_IdOrig", out int orig);


                // Both the line name and GS_IdOrig must match. GS_IdOrig links a box to its rp
                // element.
                return ss2 == sline && orig == rpid;
            });

            return l1;
        }
        public static double SetPowerAndFazNom4KorobSt(Document doc, FormData.RP.PSStoyak st)
        {

            // Собираем светильники
            var filteredElementCollectorLightingFixtures = new FilteredElementCollector(doc);
            filteredElementCollectorLightingFixtures.OfCategory(BuiltInCategory.OST_LightingFixtures);

            // The Where is deferred, so the collector is filtered again on every pass of the loop
            // below.
            var all_podsvs = filteredElementCollectorLightingFixtures.Where(x =>
            {
                if (Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskLineName, out string sline))
                    return sline == st.lineName;

                return false;
            });

            var monostoi = 0d;

            // Для каждого бокса собираем Подсвт_ЩО с корреспондирующим уровнем и номером фазы
            // и собираем нагрузку для этих що усредняя по фазе
            for (int i = 0; i < st.myELSEs.Count; ++i)
            {
                var korobka = st.myELSEs[i];
                // A fixture belongs to a box when its LevelId matches, or when its "Уровень"
                // parameter matches.
                var myPodsvs = all_podsvs.Where(x =>
                {
                    // id уровней
                    if (x.LevelId != null && x.LevelId == korobka.LevelId)
                        return true;
                    // id уровней
                    ElementId linkparentlevel = null;
                    if (Helper.CSetGetParams.GetParamReadOnlyToo(x, "Уровень", out Parameter parr))
                        linkparentlevel = parr.AsElementId();

                    if (linkparentlevel != null && linkparentlevel == korobka.LevelId)
                        return true;

                    return false;
                }).ToList();
                
                // The phase number is reset and then copied only from the first matched fixture. A
                // box with no fixtures keeps phase 0.
                korobka.nFazNumber = 0;
                if (myPodsvs.Count > 0)
                {
                    Helper.CSetGetParams.GetParamValue(myPodsvs[0], FSKParams.LookupParams.gsNomerFazy, out korobka.nFazNumber);
                }

                korobka.powerUstW = 0; 
                korobka.nexts = new List<MyELSE>();

                myPodsvs.ForEach(x =>
                {
                    // The power is read from the instance, or from its type when the instance has
                    // no such parameter. It is converted by PSParams.ValOnWatt and added up.
                    // Fixtures of 30 and 50 give powerUstW 80 and powerRasch_kW 0.08.
                    Helper.CSetGetParams.GetParam(x, FSKParams.LookupParams.gsUstanMoshn, out Helper.parr);

                    if (Helper.parr == null && x is FamilyInstance fi)
                        Helper.CSetGetParams.GetParam(fi.Symbol, FSKParams.LookupParams.gsUstanMoshn, out Helper.parr);

                    if (Helper.parr != null)
                        korobka.powerUstW += Helper.parr.AsDouble() / PSParams.ValOnWatt;

                    // Each fixture is also recorded as a following element of the box, replacing
                    // any earlier nexts list.
                    if (x is FamilyInstance fi2)
                        korobka.nexts.Add( new MyELSE(fi2));
                });


                korobka.powerRasch_kW = korobka.powerUstW / 1000d; // Вт на кВт

                // The return value is the sum of powerRasch_kW over all boxes in the riser.
                monostoi += korobka.powerRasch_kW;
            }

            return monostoi;
        }
        
        public static ElementId GetLevelId(Element ee)
        {
            ElementId levelid = null;
            // Uses LevelId when it is not null. Otherwise it falls back to the "Уровень"
            // parameter, read through Helper.parr.
            levelid = ee.LevelId;

            if (levelid == null)
            {
                if (Helper.CSetGetParams.GetParamReadOnlyToo(ee, "Уровень", out Helper.parr))
                    levelid = Helper.parr.AsElementId();
            }
            
            return levelid;
        }

        public static Level GetLevel(Document doc, Element ee)
        {
            Autodesk.Revit.DB.Level level22 = null;
            var levelid = GetLevelId(ee);
            // Returns null when no level id was found or the id does not resolve to a Level.
            if (levelid != null)
                level22 = doc.GetElement(levelid) as Level;

            return level22;
        }

        public static void SetTipSechVes(Document doc, List<FamilyInstance> wiresFIs, string tip, string sech, 
            List<List<string>> scheduleData = null)
        {
            // The transaction name is just a random number made from a new Guid's hash.
            var transaction = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString());
            try
            {
                transaction.Start();

                // доавить массу. попытаться найти в загруженном прайсе по признаку:
                // сечение - sech и артикул - tip. массу взять
                string massa = "0";
                // Mass is looked up only when both type and section are set. The key schedule
                // "GS_Справочник кабеля" is loaded only if no table was passed in.
                if (tip != "не задано" && sech != "не задано")
                {
                    if (scheduleData == null)
                        KeySpecif.GetCableDataFromKeySpec(doc, out scheduleData, "GS_Справочник кабеля");
                    if (scheduleData != null)
                    {
                        // Takes the first row whose column 2 equals the type and column 3 equals
                        // the section, and reads the mass from column 5.
                        var findrow = scheduleData.Find(x => x[2] == tip && x[3] == sech);
                        if (findrow != null)
                            massa = findrow[5];
                    }
                }



                // Wires that are no longer valid are skipped.
                foreach (var item in wiresFIs)
                {
                    if (item.IsValidObject)
                    {
                        Parameter parr;

                        if (Helper.CSetGetParams.GetParam(item, FSKParams.LookupParams.gsTipCab, out parr))
                            parr.Set(tip == "не задано" ? "" : tip);

                        // The section is blanked whenever the type is "не задано". When only sech
                        // is "не задано", that text is written as it is.
                        if (Helper.CSetGetParams.GetParam(item, FSKParams.LookupParams.gsSechCab, out parr))
                            parr.Set(tip == "не задано" ? "" : sech);

                        Tools.SetOboznNaim(item, tip == "не задано" ? "" : tip, tip == "не задано" ? "" : sech);

                        // Mass is written only when a row was found with a value other than "0".
                        if (massa != "0")
                            Helper.CSetGetParams.SetParam(item, FSKParams.LookupParams.gsMassaText, massa);
                    }
                }

                transaction.Commit();
            }
            finally
            {
                // Dispose runs even if Commit was never reached, so a failed update is not left
                // open.
                transaction?.Dispose();
            }
        }

        public static List<MyELSE> GetEndElems(Document doc, MyELSE me, MyELSE me_stop, List<(FamilyInstance, int, int, int)> allprovs)
        {
            var rets = new List<MyELSE>();
            
            var work = new List<(MyELSE, List<FamilyInstance>)>();
            // Breadth-first search over the wire graph starting at me. The work list is read by
            // index and grows as neighbours are found.
            work.Add((me, new List<FamilyInstance>()));

            var used = new List<int>();
            used.Add(me.ModelId_int);
            // me_stop is marked visited from the start, so the search never crosses it.
            if (me_stop != null)
                used.Add(me_stop.ModelId_int);

            int i4 = 0;
            while (work.Count > i4)
            {
                // Elements that agg finds no unvisited neighbours for are returned as end
                // elements. For wires A-B, B-C and B-D starting at A, the result is C and D.
                var cur = work[i4++].Item1;
                

                // все концы from идущие из точки
                int count_outs = agg(cur);

                // ищем дальше от этих точек
                if (count_outs>0)
                {
                    work.AddRange(cur.nexts2);

                    // Neighbours are marked visited only after the current element has been
                    // expanded.
                    used.AddRange(cur.nexts2.Select(x => x.Item1.ModelId_int));
                }
                else
                    rets.Add(cur);

            }

            return rets;

            int agg(MyELSE mee)
            {
                int count = 0;
                mee.nexts2 = new List<(MyELSE, List<FamilyInstance>)>();
                // Wires whose first id is this element lead to the element at their other id,
                // unless that one is already visited.
                var provs = allprovs.FindAll(x => x.Item2 == mee.ModelId_int && !used.Contains(x.Item3));
                
                if (provs.Count > 0) // OutLets
                {
                    count += provs.Count;
                    // Several parallel wires to the same neighbour are grouped into one entry.
                    // Each new neighbour points back to this element through prev2, together with
                    // those wires.
                    var gr = provs.GroupBy(x => x.Item3, (a, b) =>
                    {
                        // потомок
                        var next = new MyELSE(doc.GetElement(new ElementId(a)) as FamilyInstance);
                        var fis = b.Select(y => y.Item1).ToList();
                        return (next, fis); // провода, кторые относятся к этому потомки
                    }).ToList();
                    
                    mee.nexts2.AddRange(gr);

                    gr.ForEach(x => x.Item1.prev2 = (mee, x.Item2));
                }

                // This second pass handles wires that have this element at their other end, so
                // wire direction does not matter.
                provs = allprovs.FindAll(x => x.Item3 == mee.ModelId_int && !used.Contains(x.Item2));
                
                if (provs.Count > 0)// if group 
                {
                    count += provs.Count;
                    var gr = provs.GroupBy(x => x.Item2, (a, b) =>
                    {
                        // потомок
                        var next = new MyELSE(doc.GetElement(new ElementId(a)) as FamilyInstance);
                        var fis = b.Select(y => y.Item1).ToList();
                        return (next, fis); // провода, кторые относятся к этому потомки
                    }).ToList();

                    mee.nexts2.AddRange(gr);

                    gr.ForEach(x => x.Item1.prev2 = (mee, x.Item2));
                }



                return count;
            }
        }

        public static List<(MyELSE, MyELSE, List<FamilyInstance>)> GetWiresPaths(MyELSE me11, List<MyELSE> end_mes, List<(FamilyInstance, int, int, int)> allprovs)
        {
            var res = new List<(MyELSE, MyELSE, List<FamilyInstance>)>();

            var work = new List<getWiresPaths>();
            // Empty at the start, so every wire touching me11 starts its own path.
            var queuid = new List<ElementId>();

            var tts = GetWiresByOtherEnd(me11.ModelId_int, allprovs, queuid);
            tts.ForEach(x =>
            {
                var tt = new getWiresPaths();
                tt.fis.AddRange(x.Item1);
                tt.idout = x.Item2;
                tt.fisids.AddRange(x.Item1.Select(y => y.Id));
                work.Add(tt);
            });

            // Each work item is a partial path. The search stops at the first element found in
            // end_mes and records the wires collected so far.
            while (work.Count > 0)
            {
                var cur = work[0]; work.RemoveAt(0);
                var outmy = end_mes.Find(x => x.ModelId_int == cur.idout);

                if (outmy != null)
                {
                    // достигли конца
                    res.Add((me11, outmy, cur.fis));
                    continue;
                }

                // Only wires already on this path are excluded. An element can be reached again
                // through other wires, so one end can appear in several results.
                var tts3 = GetWiresByOtherEnd(cur.idout, allprovs, cur.fisids);
                foreach (var item in tts3)
                {
                    var tt = new getWiresPaths();
                    tt.fis.AddRange(cur.fis);
                    tt.fis.AddRange(item.Item1);
                    tt.idout = item.Item2;
                    tt.fisids.AddRange(tt.fis.Select(x => x.Id));

                    work.Add(tt);
                }

            }

            return res;
        }

        /// <summary>
        /// Holds one partial path: the element it has reached, the wires taken so far, and their
        /// ids used for exclusion.
        /// </summary>
        public class getWiresPaths
        {
            /// <summary>
            /// Id of the element at the far end of the last wire taken.
            /// </summary>
            public int idout = 0;
            public List<FamilyInstance> fis = new List<FamilyInstance>();
            public List<ElementId> fisids = new List<ElementId>();
        }

        // 2 способ получения ВСЕХ концов и проводов.
        public static List<(MyELSE, MyELSE, List<FamilyInstance>, int idcur)> GetWiresPaths2(
            MyELSE me11, List<MyELSE> end_mes, List<COneLineShema.CalcOLShema.cur2next> curstonext)
        {
            // For each end element, walks backwards through curstonext. It finds an entry whose
            // nexts contains the current id, adds that entry's wires, and moves to its idcur. It
            // stops when no entry names the current id as a next. The first matching entry in list
            // order wins.
            var rets = new List<(MyELSE, MyELSE, List<FamilyInstance>, int)>();

            foreach (var item in end_mes)
            {

                int cur = item.ModelId_int;
                var provs44 = new List<FamilyInstance>();

                bool gooprev = true;

                while (gooprev)
                {
                    gooprev = false;

                    // предков ищем
                    foreach (var item55 in curstonext)
                    {
                        var f1 = item55.nexts.Find(x => x.idnext == cur);

                        if (f1 != null)
                        {
                            provs44.AddRange(f1.provstonext);// и провода до этогоо элемента
                            cur = item55.idcur;
                            gooprev = true;
                            break;
                        }
                    }
                }

                 
                // The fourth value is the last element reached going backwards, not necessarily
                // me11.
                rets.Add((me11, item, provs44, cur));
            }

            return rets;
        }

        internal static List<(List<FamilyInstance> fis, int idcur)> GetWiresByOtherEnd(int idd, List<(FamilyInstance, int, int, int)> allprovs2, List<ElementId> usedd)
        {
            var idqCurrentToOut = new List<(FamilyInstance fis, int id)>();

            // это одни из концов
            var fis54 = allprovs2.FindAll(x => x.Item2 == idd).FindAll(x => !usedd.Contains(x.Item1.Id));
            if (fis54.Count > 0)
            {
                var ss = from x in fis54
                         select (x.Item1, x.Item3);

                idqCurrentToOut.AddRange(ss);
            }

            // это противоположный конец из провода ...
            fis54 = allprovs2.FindAll(x => x.Item3 == idd).FindAll(x => !usedd.Contains(x.Item1.Id));

            if (fis54.Count > 0)
            {
                var ss = from x in fis54
                         select (x.Item1, x.Item2);

                idqCurrentToOut.AddRange(ss);
            }


            // Groups the wires by that other element, so parallel wires to one element give a
            // single entry.
            var gp = idqCurrentToOut.GroupBy(x => x.id, (a, b) =>
            {
                var idout = a;
                var fp = (from x in b
                          select x.fis).ToList();

                return (fp, idout);
            }).ToList();

            return gp;
        }
        
        private static double CalcTokRasch(MyELSE me)
        {
            // The current is I = P·1000 / (k·U·cosφ), with k = 1 for single phase and √3
            // otherwise. For 2 kW, single phase, 220 V and cosφ 0.9, I ≈ 10.1 A.
            var fff = me.nFazQty == 1 ? 1 : Math.Sqrt(3);

            // A voltage below FSKParams.min_double is replaced by 220, and the new value is stored
            // back on me.
            if (me.napryazhenieV < FSKParams.min_double) me.napryazhenieV = 220;

            return me.prevProvPower_kW * 1000 / fff / me.napryazhenieV / me.cosFI;
        }

        /// <summary>
        /// The voltage drop is ΔU = k·I·ρ·L/S·cosφ, with k = 2 for single phase and √3 otherwise.
        /// Because the current was divided by cosφ, cosφ cancels out. For a 10.1 A single-phase
        /// copper run of 50 m at 2.5 mm², R = 0.34 Ω and ΔU ≈ 6.18.
        /// </summary>
        public static double CalcPadenNapr(MyELSE me,string provtip, int provmater, string provsech, double S_mm2, double L_m)
        {
            // 1ф = 2,   3ф = 1.73
            var twoOrTre = me.nFazQty == 1 ? 2 : Math.Sqrt(3);

            // параметры провода
            var S1_mm2 = 0d;
            var rho_Om_m = 0d;

            // 2. Получить rho сопротивление по материалу
            if (provtip != "") rho_Om_m = provtip[0] == 'А' ? 0.028 : 0.017;
            else {

                // Resistivity is 0.028 or 0.017 Ω·mm²/m, the usual values for aluminium and
                // copper. The type string decides when it is present: a leading 'А' selects 0.028.
                // Otherwise provmater 2 selects 0.028, other non-zero values select 0.017, and 0
                // gives a drop of 0.
                if (provmater != 0) rho_Om_m = provmater == 2 ? 0.028 : 0.017;
                else return 0;
            }


            // 3. Получить сечение.
            // 3.1 попытаться получить чеез сечение и число жил
            string ss = "";
            if (provsech != "")
            {
                // The section is the text after the first "х" (Cyrillic) or "x" (Latin), up to ")"
                // if there is one. "2(3х2.5)" gives "2.5".
                int index = provsech.IndexOf("х");
                if (index == -1) index = provsech.IndexOf("x");

                if (index != -1)
                {
                    int index2 = provsech.IndexOf(")");

                    if (index2 == -1) ss = provsech.Substring(index + 1);
                    else ss = provsech.Substring(index + 1, index2 - 1 - index);
                }
            }

            if (ss != "") S1_mm2 = Helper.My_St2D(ss);
            else
            {

                // 3.2 если нет - через поле «Общ.сечение, мм2»
                if (S_mm2 > 0) {
                    // Without a parsable core size, the passed total section is used. If that is
                    // not positive, the result is 0.
                    S1_mm2 = S_mm2;
                } else
                    return 0;
            }

            // 4. Получить длину
            double S = rho_Om_m * L_m * 1 / S1_mm2;
            double padNap = twoOrTre * CalcTokRasch(me) * S * me.cosFI;

            return padNap;
        }

        public class Iss
        {
            public static bool isRozetka4Plita(FamilyInstance fi)
            {
                string classif_orig = Helper.CSetGetParams.GetClassifNagrValue(fi);
                return classif_orig.Contains("Розетка для электроплиты");
            }
            public static bool isClassifEtagPanel(string classif_orig, FamilyInstance fi = null)
            {
                // When fi is given, its classification parameter is read and classif_orig is
                // ignored.
                string classif = "";
                if (fi == null)
                    classif = classif_orig;
                else
                {
                    classif = Helper.CSetGetParams.GetClassifNagrValue(fi, FSKParams.LookupParams.gsClassifNagr);
                }

                // The match is a substring test for either of the two wordings.
                return classif.Contains("Щит этажный распределительный") || classif.Contains("Этажный распределительный щит");
            }
            public static bool isClassifKvartPanel(string classif_orig, FamilyInstance fi = null)
            {
                string classif = "";
                if (fi == null)
                    classif = classif_orig;
                else
                    classif = Helper.CSetGetParams.GetClassifNagrValue(fi, FSKParams.LookupParams.gsClassifNagr);

                return classif.Contains("Щит квартирный") || classif.Contains("Квартирный щит");
            }
            public static bool isClassifKvartEtagPanel(string classif_orig, FamilyInstance fi = null)
            {
                // True if either the apartment-panel test or the floor-panel test matches, using
                // the same fi-over-string rule.
                return isClassifKvartPanel(classif_orig, fi) || isClassifEtagPanel(classif_orig, fi);
            }

        }

        public class CircuitUtils
        {
            public static List<CElemtrace> GetProvs4Circuit(Document doc, int rootid, int rootprevid)
            {
                // The grouped wire list is used only for the lengths further down. Item4 of each
                // entry holds begin and end ids and length_m.
                var allModelProvos = ModelProvod.GetAllProvodaInModelWithGrouping(doc,null); // таплы
                
                 var allprovs = ModelProvod.GetAllProvodaInModelIds(doc); // фид инст с идшниками
                
                var used = new List<int>();
                // rootprevid is treated as visited, so the tree grows away from that side of the
                // root.
                used.Add(rootprevid);

                var root = new CElemtrace(rootid);
                root.isRoot = true;

                  // 0. Отбираем те датчики, что относятся к корню, но не из той кнопки - корневой кноопки
                    var find_cur_fISids = allprovs.FindAll(x =>
                    {
                        // The root's direct neighbours over wires from either end, excluding the
                        // rootprevid side. Parallel wires to one neighbour are merged into that
                        // child's fis.
                        if (x.Item2 == root.id && !used.Contains(x.Item3)) return true;
                        if (x.Item3 == root.id && !used.Contains(x.Item2)) return true;

                        return false;
                    });


                used.Add(root.id);
                
                foreach (var item in find_cur_fISids)
                {
                    var provod = item.Item1;

                    int p4id3 = item.Item2;
                    int c4id3 = item.Item3;
                    int typ = item.Item4;

                    if (p4id3 == root.id)
                    { 
                        var fch3 = root.nexts.Find(x => x.id == c4id3);
                        if (fch3 == null)
                        {
                            var chld = new CElemtrace(c4id3);
                            chld.fis.Add(provod);
                            root.nexts.Add(chld);
                            chld.prev = root;
                        }
                        else
                        {
                            fch3.fis.Add(provod);
                        }
                    }
                    else
                    {
                        var fch3 = root.nexts.Find(x => x.id == p4id3);
                        if (fch3 == null)
                        {
                            // When the root is the wire's end, the child is the element at the
                            // wire's begin (Item2).
                            var chld = new CElemtrace(p4id3);
                            chld.fis.Add(provod);
                            root.nexts.Add(chld);
                            chld.prev = root;
                        }
                        else
                        {
                            fch3.fis.Add(provod);
                        }
                    }
                }

                // Все провода НАЧАЛЬНОЙ КНОПКИ
                var root44 = new List<CElemtrace>(root.nexts);

                int i = 0;

                var resOnlyEnds = new List<CElemtrace>();

                // Breadth-first walk over root44, which grows as children are found. Each node
                // keeps prev and collects its children in nexts.
                while (i < root44.Count)
                {
                    var cur = root44[i++];

                    // находим проводА, относящиЕС до него 
                    var find_cur_fISids2 = allprovs.FindAll(x =>
                        {
                            if (x.Item2 == cur.id && !used.Contains(x.Item3)) return true;
                            if (x.Item3 == cur.id && !used.Contains(x.Item2)) return true;

                            return false;
                        });

                    // A node with no wire to an unvisited element is a leaf. Only leaves are
                    // returned.
                    if (find_cur_fISids2.Count == 0)
                    {
                        resOnlyEnds.Add(cur);
                        continue;
                    }

                    // A node is marked visited only when it is expanded, not when it is first
                    // queued.
                    used.Add(cur.id);
                    
                    foreach (var item in find_cur_fISids2)
                    {
                        
                        var provod = item.Item1;
                        
                        int p4id = item.Item2;
                        int c4id = item.Item3;
                        int typ = item.Item4;

                        if (p4id == cur.id)
                        {

                            var fch = cur.nexts.Find(x => x.id == c4id);

                            if (fch == null)
                            {
                                // первйы конец
                                var chld = new CElemtrace(c4id);
                                chld.fis.Add(provod);
                                cur.nexts.Add(chld);
                                root44.Add(chld);

                                chld.prev = cur;
                                
                            }
                            else
                            {
                                fch.fis.Add(provod);

                            }
                        }
                        else if (c4id == cur.id)// если не равны сторон, то если вторая сторона текущий Id
                        {
                            // второй конец
                            var fch = cur.nexts.Find(x => x.id == p4id);
                            if (fch == null)
                            {
                               var tt = new CElemtrace(p4id);
                                tt.fis.Add(provod);
                                tt.prev = cur;
                                cur.nexts.Add(tt);
                                root44.Add(tt);
                                
                                // Only children reached from the wire's end side get lengths. The
                                // first length entry of each grouped wire that runs from the child
                                // to cur is recorded, and their sum goes into len2prev.
                                var ff2 = allModelProvos.FindAll(x=>x.Item4.Any(y=>y.nIdBegin == p4id && y.nIdEnd == c4id));

                                tt.len2prev = 0;
                                foreach (var item4 in ff2)
                                {
                                    tt.lens.Add(item4.Item4[0].length_m);
                                    tt.len2prev += item4.Item4[0].length_m;
                                }

                            }
                            else
                            {
                                fch.fis.Add(provod);
                            }
                        }
                        else 
                        {
                            // все другие тупиковые провода || один из концов текущий (очевидно дубликаты)
                            var fch = cur.nexts.Find(x => x.id == p4id);
                            if (fch == null)
                            {
                                var yf = new CElemtrace(p4id);
                                yf.fis.Add(provod);
                                cur.nexts.Add(yf);
                                root44.Add(yf);

                                yf.prev = cur;
                            }
                            else
                            {
                                fch.fis.Add(provod);
                            }
                        }
                        
                    }


                }

                foreach (var me in resOnlyEnds)
                {
                    // fisTotal refers to the same list as fis, so the ancestors' wires added below
                    // also appear in the leaf's fis.
                    me.fisTotal = me.fis;

                    var cur2 = me.prev;
                    
                    // Climbs prev links up to the root and gathers every ancestor's wires. A
                    // direct child of the root gathers nothing more.
                    while (!cur2.isRoot)
                    {
                        me.fisTotal.AddRange(cur2.fis);

                        cur2 = cur2.prev;
                    }
                }
                
                
                return resOnlyEnds;
            }
        }


        public enum ExitCod
        {
            none,
            ListTrs_OneLSh,
            OLForm_DrawShems
        }


    }
}
