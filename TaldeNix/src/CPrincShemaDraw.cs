/*
 * Draws a power diagram on a drafting view from form data about RPs and their stoyaks.
 * DrawPrincShemaBegin orders the RPs, finds or creates the named view and empties it, then calls
 * DrawShemaBottom. That method lays out panels, Shinas and breakers left to right in millimetres
 * and passes them to DrawBottomAndTop. DrawBottomAndTop places the bottom part, one 30 mm row per
 * level, the equipment symbols drawn by DrawElement and a cable-line annotation per stoyak. The
 * constructor must run first, since it fills the static symbols every drawing method reads; each
 * step opens its own transaction, so none may run inside another.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static TaldeNix.CPSForma;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaldeNix
{
    /// <summary>
    /// Marker interface with no members, implemented by CPrincShemaDraw.
    /// </summary>
    public interface IPrincShema { }
    /// <summary>
    /// Keeps the diagram state in static fields shared by all its methods, so an instance mainly
    /// serves to run the constructor that loads symbols; building a second instance overwrites
    /// those fields for every caller.
    /// </summary>
    public class CPrincShemaDraw : IPrincShema
    {
        /// <summary>
        /// Wire instances of the model, each with the ids of the two ends it joins.
        /// DrawPrincShemaBegin fills this list and DrawFloorPanel searches it in both directions,
        /// so a run between a floor panel and a room is found whichever end is stored as roomid.
        /// </summary>
        public static List<(FamilyInstance fi, int roomid, int floorId, int skip)> allWires;
        /// <summary>
        /// RP list built by DrawPrincShemaBegin in the stored RP order; each entry owns its
        /// stoyaks, whose xright and Y_top are written while drawing.
        /// </summary>
        public static List<FormCurRP> rpsFromShemaForm;
        /// <summary>
        /// Text note types looked up by exact name in the constructor; each stays null when the
        /// document has no type of that name.
        /// </summary>
        public static TextNoteType textNoteType;
        public static TextNoteType textNoteTypePanel;
        /// <summary>
        /// Default text note type of the document, used by DrawShemaText whenever no options are
        /// given.
        /// </summary>
        public static ElementId defaultTypeId;
        /// <summary>
        /// Annotation symbols resolved once by the constructor and read by the static drawing
        /// methods. They stay null until an instance is built, so DrawShemaBottom, though public
        /// and static, must not be called before the constructor has run for the same document.
        /// </summary>
        static FamilySymbol annotSymbolRP;
        static FamilySymbol annotSymbolShina;
        static FamilySymbol annotSymbolNPE;
        static FamilySymbol annotSymbolEtag;
        static FamilySymbol annotSymbolFloorPanel;
        static FamilySymbol annotSymbolRoomPanel;
        static FamilySymbol annotSymbol_NagrElem;
        static FamilySymbol annotSymbol_Akumul;
        static FamilySymbol annotSymbol_PGrAvOsv;
        static FamilySymbol annotSymbol_PGrRabOsv;
        static FamilySymbol annotSymbol_JATP;
        static FamilySymbol annotSymbol_JAUpr;
        static FamilySymbol annotSymbol_RPPanel;
        static FamilySymbol annotSymbolLampa;
        static FamilySymbol annotSymbolRozetka;
        public CPrincShemaDraw(Document doc)
        {
            // Each symbol is looked up by family name, and for the shared family in fname also by
            // type name, so these families and types must be loaded in the document under exactly
            // these names.
            annotSymbolRP = Helper.GetFamilySymbol(doc, "GS_РП", "", "");
            annotSymbolShina = Helper.GetFamilySymbol(doc, "GS_Шина", "", "");
            annotSymbolNPE = Helper.GetFamilySymbol(doc, "GS_N PE", "", "");
            annotSymbolEtag = Helper.GetFamilySymbol(doc, "GS_Этаж", "", "");
            string fname = "GS_Электрооборудование";
            annotSymbolFloorPanel = Helper.GetFamilySymbol(doc, fname, "Шкаф распределительный", "");
            annotSymbolRoomPanel = Helper.GetFamilySymbol(doc, fname, "Щит квартирный", "");

            annotSymbol_NagrElem = Helper.GetFamilySymbol(doc, fname, "Нагревательный элемент", "");
            annotSymbol_Akumul = Helper.GetFamilySymbol(doc, fname, "Батарея аккумуляторная", "");
            annotSymbol_PGrAvOsv = Helper.GetFamilySymbol(doc, fname, "Щиток групповой аварийного освещения", "");
            annotSymbol_PGrRabOsv = Helper.GetFamilySymbol(doc, fname, "Щиток групповой рабочего освещения", "");
            annotSymbol_JATP = Helper.GetFamilySymbol(doc, fname, "Ящик ЯТП", "");
            annotSymbol_JAUpr = Helper.GetFamilySymbol(doc, fname, "Ящик управления", "");
            annotSymbol_RPPanel = Helper.GetFamilySymbol(doc, fname, "Шкаф, панель, пульт, щиток одностороннего обслуживания, пост местного управления", "");


            // The light and socket symbols come from their own families rather than from fname.
            annotSymbolLampa = Helper.GetFamilySymbol(doc, "GS_Осветительные приборы", "Осветительный прибор", "");
            annotSymbolRozetka = Helper.GetFamilySymbol(doc, "GS_Электрические приборы", "Розетка двухполюсная открытой установки", "");

            // object.Equals compares the names as strings, so the match is exact and
            // case-sensitive; FirstOrDefault leaves the field null if no type has this name.
            textNoteType =
                (from tt in new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).WhereElementIsElementType().Cast<TextNoteType>()
                 where object.Equals("mystyle", tt.Name)
                 select tt).FirstOrDefault();

            textNoteTypePanel =
                (from tt in new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).WhereElementIsElementType().Cast<TextNoteType>()
                 where object.Equals("mystyle_panel", tt.Name)
                 select tt).FirstOrDefault();

            // Fallback text type for notes created without TextNoteOptions.
            defaultTypeId = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
        }

        /// <summary>
        /// Rebuilds the RP list from the form and loads the model wires. It then makes sure a
        /// drafting view named draftingViewName exists, is empty and is active, and draws the whole
        /// diagram into it. Call it on an instance built for the same document, since the symbols
        /// come from the constructor.
        /// </summary>
        public void DrawPrincShemaBegin(UIDocument uiDoc, string draftingViewName, FormData formData)
        {
            Document doc = uiDoc.Document;
            // allCurStojaks keeps every input stoyak; rps is filled below in the stored order.
            FormCurData formCurData = new FormCurData { rps = new(), allCurStojaks = formData.allInputStojaks };

            // curOrder holds indices into orderInRevitStruct, so this walks RP designations in the
            // stored order. E.g. curOrder [2, 0] with orderInRevitStruct [A, B, C] visits C and
            // then A; an index listed twice adds the same RP twice.
            for (int i = 0; i < CRPorderAndReserv.curOrder.Count; i++)
            {
                string srp = CRPorderAndReserv.orderInRevitStruct[CRPorderAndReserv.curOrder[i]];
                // All stoyaks whose RP designation equals srp form one RP, and the first stoyak's
                // rpMyELSE stands for the panel itself.
                var instats = formData.allInputStojaks.Where(x => x.rpMyELSE.FSK_ID_obozn == srp).ToList();
                // RPs without stoyaks are skipped. This guarantees that every RP in rps has at
                // least one stoyak and therefore at least one Shina later, which DrawShemaBottom
                // relies on when it touches the last Shina of the last RP.
                if (instats.Count == 0) 
                    continue;
                FormCurRP rpCur = new FormCurRP();
                rpCur.myELSE = instats[0].rpMyELSE;
                rpCur.sts = instats;
                formCurData.rps.Add(rpCur);
            }

            rpsFromShemaForm = formCurData.rps;
            // Wires are read once per run and kept static for DrawFloorPanel.
            allWires = ModelProvod.GetAllProvodaInModelIds(doc);

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // The view is found by exact name among all drafting views; the first match wins.
            ViewDrafting viewDrafting = collector.OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().
            FirstOrDefault(x => x.Name == draftingViewName);
            bool exists = true;
            // A missing view is created in its own transaction and flagged as new, so the clearing
            // step below is skipped for it.
            if (viewDrafting == null)
            {
                exists = false;
                using Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString());
                {
                    t.Start();
                    // Uses the first drafting view family type found in the document; if there is
                    // none, viewFamilyType is null and the next line throws.
                    ViewFamilyType viewFamilyType =
                        (from q in new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                         where q.ViewFamily == ViewFamily.Drafting
                         select q).FirstOrDefault();

                    viewDrafting = ViewDrafting.Create(doc, viewFamilyType.Id);
                    viewDrafting.Name = draftingViewName;
                    // Scale 1 keeps the millimetre layout at its drawn size; DrawBottomAndTop also
                    // uses Scale to place the total load text.
                    viewDrafting.Scale = 1;
                    // Each parameter is set only when the view has it; Helper.parr is a shared out
                    // target reused by many lookups in this file.
                    if (Helper.CSetGetParams.GetParam(viewDrafting, "GS_Назначение вида", out Helper.parr))
                        Helper.parr.Set("Оформленные виды");
                    if (Helper.CSetGetParams.GetParam(viewDrafting, "ADSK_Штамп Раздел проекта", out Helper.parr))
                        Helper.parr.Set("Принципиальные схемы");

                    t.Commit();
                }
            }
            // The view must be active before clearing, because the collector below reads
            // doc.ActiveView rather than viewDrafting.
            uiDoc.ActiveView = viewDrafting;
            // An existing view is emptied, so a rerun draws on a blank view instead of adding to
            // the old diagram.
            if (exists)
            {
                using Transaction t2 = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString());
                {
                    t2.Start();
                    // Collects every element owned by the active view.
                    FilteredElementCollector fec2 = new FilteredElementCollector(doc, doc.ActiveView.Id);
                    var allInViewDrafting = fec2.ToElements().ToList();
                    // An element can already be invalid when an earlier deletion took it along,
                    // hence the IsValidObject check; elements with no category are left in place.
                    allInViewDrafting.ForEach(x =>
                    {
                        if (x.IsValidObject)
                            if (x.Category != null)    //это может быть невалидным
                                doc.Delete(x.Id);
                    });
                    // Scale is set again so an existing view matches a newly created one.
                    viewDrafting.Scale = 1;
                    t2.Commit();
                }
            }
            // Draws from the static list, so later steps that write xright, Y_top and breaker
            // links update the same objects.
            DrawShemaBottom(viewDrafting, rpsFromShemaForm);
        }

        /// <summary>
        /// Computes the horizontal layout of the bottom part. Each RP gets a left and right end,
        /// each run of stoyaks with the same hundreds of nomerShinj gets its own Shina, and each
        /// stoyak gets xright plus a breaker 3 mm left of it. Nothing is drawn when the list is
        /// empty.
        /// </summary>
        public static void DrawShemaBottom(ViewDrafting viewDrafting, List<FormCurRP> rpsFromShemaForm)
        {
            Document doc = viewDrafting.Document;
            Bottom bottom = new Bottom();
            // Widths must exist before the layout, since each stoyak moves leftEnd_mm on by its
            // width_mm.
            foreach (FormCurRP rp in rpsFromShemaForm) CalcStoyakWidths(rp.sts);
            int indexRP = 0;
            // Running x position in millimetres, carried across RPs so that they sit side by side.
            double leftEnd_mm = 0;
            // Stays 0 until the first stoyak of the whole diagram is placed; only that stoyak gets
            // the 30 mm lead-in and a Shina marked as first.
            int firstStojakIndex = 0;
            

            //предварительно подготовим структуру шин, чтобы понять сколько места занимают автоматы и шины
            //будем обрабатывать шины которые отличаются не нолем а первой цифрой после нуля от начального - такие на отдельной шине
            //по ходу раскладываем автоматы по шинам
            foreach (FormCurRP rp in rpsFromShemaForm)
            {
                // The RP starts at the current x, and its right end is known only after all its
                // stoyaks are laid out; X and Y are passed as 0.
                Bottom.RP RP = new Bottom.RP(rp.myELSE.FSK_ID_obozn, 0, indexRP, 0, 0);
                RP.leftEnd_mm = leftEnd_mm;
                indexRP++;
                // Hundreds value of nomerShinj for the stoyaks on the current Shina; a change in
                // it opens a new Shina.
                int firstRpStojakShinaNumber = 0;
                
                Bottom.RP.Shina shCur = null;
                foreach (var oneStoyak in rp.sts)
                {
                    // The breaker is linked to this riser itself: the RP order here is the stored
                    // one, not the order of formData.allInputStojaks.
                    FormData.RP.PSStoyak stoyak0 = null;
                    stoyak0 = oneStoyak;
                    // The first stoyak of an RP always opens a Shina. For the very first RP the
                    // Shina starts 20 mm in and the stoyak ends 30 mm plus its width later, so
                    // width 20 from 0 gives Shina 20..50 and xright 50. For later RPs the Shina
                    // starts 3 mm after the RP's left end and the stoyak adds only its width.
                    if (RP.shinas.Count == 0)
                    {
                        firstRpStojakShinaNumber = oneStoyak.nomerShinj;
                        // Integer division, so nomerShinj 5 and 99 both give 0 while 105 gives 1.
                        firstRpStojakShinaNumber /= 100;  //1-й розеток 0, 2-й 1, 3-й 2 - две последние цифры убираем
                        shCur = new Bottom.RP.Shina(0, firstStojakIndex == 0 ? 1 : 0, 0);
                        shCur.shLeftEnd_mm = leftEnd_mm + (firstStojakIndex == 0 ? 20 : 3);
                        RP.shinas.Add(shCur);
                        leftEnd_mm += (firstStojakIndex == 0 ? 30 : 0) + oneStoyak.width_mm;
                        shCur.shRightEnd_mm = leftEnd_mm;
                        oneStoyak.xright = leftEnd_mm;
                        firstStojakIndex = 1;
                    }
                    else
                    {
                        int curStoyakShinaNumber = oneStoyak.nomerShinj;
                        curStoyakShinaNumber /= 100;  //1-й розеток 0, 2-й 1, 3-й 2 - две последние цифры убираем
                        // A different hundreds value starts a new Shina 3 mm right of the previous
                        // one. E.g. after xright 70, a stoyak with nomerShinj 105 and width 20
                        // gets Shina 73..93 and xright 93.
                        if (curStoyakShinaNumber != firstRpStojakShinaNumber)
                        {
                            firstRpStojakShinaNumber = curStoyakShinaNumber;
                            double shCurShRight = shCur.shRightEnd_mm;
                            shCur = new Bottom.RP.Shina(0, 0, 0);
                            RP.shinas.Add(shCur);
                            shCur.shLeftEnd_mm = shCurShRight + 3;
                            leftEnd_mm += oneStoyak.width_mm + 3;
                            shCur.shRightEnd_mm = leftEnd_mm;
                            oneStoyak.xright = leftEnd_mm;
                        }
                        else
                        {
                            // On the same Shina the stoyak extends it by its width, e.g. 50 + 20
                            // gives xright 70.
                            leftEnd_mm += oneStoyak.width_mm;
                            shCur.shRightEnd_mm = leftEnd_mm;
                            oneStoyak.xright = leftEnd_mm;
                        }
                    }

                    // The breaker is given x = leftEnd_mm - 3, that is 3 mm left of its stoyak's
                    // right edge, the same x as the stoyak's vertical line drawn later at xright -
                    // 3.
                    CZaschUstr curZUstojstvo = new CZaschUstr(viewDrafting.Document, oneStoyak.tipZaschUstr, stoyak0, oneStoyak.polusnost, oneStoyak.characteristika, oneStoyak.predOtkl, oneStoyak.nominZaschUstr, leftEnd_mm - 3);
                    shCur.ZUstrojstva.Add(curZUstojstvo);
                }
                //последний стояк колонки уже прибавил к leftEnd_mm
                leftEnd_mm += 3;

                // Length is measured from the RP's own left end, e.g. 96 - 0 = 96.
                RP.rightEnd_mm = leftEnd_mm;
                RP.length = RP.rightEnd_mm - RP.leftEnd_mm;
                bottom.data.RPs.Add(RP);
            }
            int rpCount = bottom.data.RPs.Count;
            // With no RPs nothing is drawn at all, not even the level rows.
            if (rpCount > 0)
            {
                // The last RP and its last Shina get 3 mm more on the right; shinas is not empty
                // here because every RP came with at least one stoyak.
                bottom.data.RPs[rpCount - 1].rightEnd_mm += 3;
                bottom.data.RPs[rpCount - 1].length += 3;
                int shinascount = bottom.data.RPs[rpCount - 1].shinas.Count;
                bottom.data.RPs[rpCount - 1].shinas[shinascount - 1].shRightEnd_mm += 3;
                // The neutral line starts at x 20 and ends at the final leftEnd_mm, so its length
                // is leftEnd_mm - 20.
                Bottom.LineNPE lineNPE = new Bottom.LineNPE(leftEnd_mm - 20, 20);
                bottom.data.lineNPE = lineNPE;
                DrawBottomAndTop(viewDrafting, bottom, rpsFromShemaForm);
            }
        }

        /// <summary>
        /// Draws the bottom part, one level row per level, the equipment symbols of every stoyak in
        /// their level rows, a cable-line annotation with calculated values per stoyak and the
        /// total load text. Rows are 30 mm apart from y 129 mm, the same spacing used to place the
        /// symbols, so labels and symbols line up.
        /// </summary>
        private static void DrawBottomAndTop(ViewDrafting viewDrafting, Bottom bottom, List<FormCurRP> rpsFromShemaForm)
        {
            Document doc = viewDrafting.Document;
            // BottomDraw commits its own transaction and returns the placed breakers, each holding
            // its family instance.
            var allZUs = bottom.BottomDraw(viewDrafting, bottom.data);
            // Length of the level rows: the right end of the last RP minus the 30 mm where the
            // labels start.
            double bottomLineDist = bottom.data.RPs[bottom.data.RPs.Count - 1].rightEnd_mm - 30; //есть всегда не меньше 1 РП, у него 'шины' есть
            XYZ pstart = new XYZ(30, 129, 0) / GSmartConsts.ft2mm;
            XYZ step = new XYZ(0, 30, 0) / GSmartConsts.ft2mm;


            int levelQtyWithPowPutTo = 0;

            // When unite_levels is set, copied levels are folded into their originals. Copies
            // (OrigLevIdInt > 0) are counted against the original whose LevId matches and dropped
            // from levelsLowToHigh, and each original with copies gets a range suffix.
            if(unite_levels)
            {
                ///переделка levelsLowToHigh для поддержки объединения этажей, номер этажа заканчивается на " - 3", не уверен что вариант сработает когда одна квартира размазана по 2 этажам или сработает "через раз" - вроде уже проверяется по названию с тире
                ///и уверен что не сработает если фактическое количество этажей больше чем в нумерации + кол-во не копий
                List<lev_ncopy> levelsNcopyList = new List<lev_ncopy>();
                // An original must come before its copies in levelsLowToHigh, since a copy only
                // finds originals already added; a copy whose original is not found is dropped.
                for (int levi = 0; levi < PSHelper.levelsLowToHigh.Count; levi++)
                {
                    var lev_i = PSHelper.levelsLowToHigh[levi];
                    if (lev_i.OrigLevIdInt <= 0)
                    {
                        levelsNcopyList.Add(new lev_ncopy() { dlev = lev_i, nCopyQty = 0 });
                        continue;
                    }

                    levelQtyWithPowPutTo++;

                    int copyNi = levelsNcopyList.FindIndex(x => x.dlev.LevId.IntegerValue == lev_i.OrigLevIdInt);
                    if (copyNi == -1) continue;
                    levelsNcopyList[copyNi].nCopyQty++;
                }
                // levelsLowToHigh is rebuilt in place, so the merged list stays in effect for
                // later users of PSHelper.
                PSHelper.levelsLowToHigh.Clear();
                foreach (var lc in levelsNcopyList)
                {
                    // An original with copies keeps its row, but its name gains " - N", where N is
                    // the number after the first space plus the copy count. E.g. "X 2" with 3
                    // copies becomes "X 2 - 5". The second space-separated word must be an
                    // integer, or int.Parse throws.
                    if (lc.nCopyQty == 0) PSHelper.levelsLowToHigh.Add(lc.dlev); else
                    {
                        string orname = lc.dlev.LevNameInForm;
                        string nstr = orname.Split(' ')[1];
                        int oi = int.Parse(nstr) + lc.nCopyQty;
                        lc.dlev.LevNameInForm += " - " + oi.ToString();
                        PSHelper.levelsLowToHigh.Add(lc.dlev);
                    }
                }
            }

            // Places one level label per row, the lowest level at y 129 mm and each next one 30 mm
            // higher; row i matches the index FindIndex gives the symbols below.
            using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
            {
                t.Start();
                for (int i = 0; i < PSHelper.levelsLowToHigh.Count; i++)
                {
                    FamilyInstance fi = doc.Create.NewFamilyInstance(pstart, annotSymbolEtag, viewDrafting);
                    bool got = Helper.CSetGetParams.GetParam(fi, FSKParams.LookupParams.gsEtag, out Parameter p);
                    if (got) p.Set(PSHelper.levelsLowToHigh[i].LevNameInForm);
                    // The label symbol is expected to have this length parameter, which stretches
                    // its row line to bottomLineDist.
                    Helper.CSetGetParams.GetParam(fi, "Длина схемы", out p);
                    p.Set(bottomLineDist / GSmartConsts.ft2mm);
                    pstart += step;
                }
                t.Commit();
            }

            //дорисуем обоснования автоматов (трубки)
            foreach (FormCurRP oneCurRp in rpsFromShemaForm)
            {
                // This runs outside any transaction, since every DrawElement method starts and
                // commits its own.
                foreach (var currp in oneCurRp.sts)
                {
                    // -1 marks a stoyak with no drawn symbol; such stoyaks get no vertical line
                    // and no cable annotation below.
                    currp.Y_top = -1;
                    foreach (MyELSE elem in currp.myELSEs)
                    {
                        // The " (К)" suffix is removed so both spellings of a classification match
                        // the same entry.
                        string classif = elem.classifNagrNoPrefix;
                        classif = classif.Replace(" (К)", "");
                        // The row comes from matching the element's Revit level name against
                        // LevName; an element whose level is not in the list is not drawn.
                        int etagi = PSHelper.levelsLowToHigh.FindIndex(x => x.LevName == elem.LevelNameInRevit);
                        if (etagi == -1)
                        {
                            continue;
                        }
                        // Bottom of the row in millimetres; e.g. level index 2 gives 129 + 60 =
                        // 189.
                        double y_top = 129 + etagi * 30;
                        bool wasPanel = true;
                        // Floor panels are drawn together with their rooms by DrawFloorPanel,
                        // which sets the element's ShemaRoomId itself.
                        if (PSHelper.Iss.isClassifEtagPanel(classif))
                        { 
                            CPrincShemaDraw.DrawElement.DrawFloorPanel(elem, currp.xright, y_top, viewDrafting);                            
                        } else
                        {
                            // Lift-related classifications share the entry of the control cabinet,
                            // while all others look up their own classification.
                            var res =  (classif == "GS_Щит лифтовых установок" || classif == "GS_Лифты и другое подъемное оборудование") 
                            ? PSParams.classifNagr_obozn.FindAll(x => x.Item1 == "GS_Шкаф управления")
                            : PSParams.classifNagr_obozn.FindAll(x => x.Item1 == classif);

                            if (res.Count > 0)
                            {
                                FamilyInstance f = null;
                                // Item5 of the first matching entry selects the drawing method; a
                                // name with no method here leaves wasPanel false, so the element
                                // does not raise Y_top.
                                string pn = res[0].Item5;
                                if (pn == "Шкаф распределительный")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawPanelRaspred(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Батарея аккумуляторная")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawAkumul(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Нагревательный элемент")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawNagrElem(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Щит БКТ")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawBKT(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Щиток групповой аварийного освещения")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawPGrAvOsv(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Щиток групповой рабочего освещения")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawPGrRabOsv(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Ящик ЯТП")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawPJATP(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Ящик управления")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawJAUpr(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Шкаф, панель, пульт, щиток одностороннего обслуживания, пост местного управления")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawRP(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Осветительный прибор")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawLight(elem, currp.xright, y_top, viewDrafting);
                                } else
                                if (pn == "Розетка двухполюсная открытой установки")
                                {
                                    f = CPrincShemaDraw.DrawElement.DrawRozetka(elem, currp.xright, y_top, viewDrafting);
                                } else
                                    wasPanel = false;
                                // ShemaRoomId links the model element to the symbol drawn for it.
                                if (f != null) elem.ShemaRoomId = f.Id;
                            } else
                                wasPanel = false;
                        }
                        // Y_top ends as the highest row holding a drawn symbol plus yMiddleCell,
                        // the y where symbols attach; e.g. symbols in rows 129 and 189 give 189 +
                        // yMiddleCell.
                        if(wasPanel)
                            currp.Y_top = Math.Max(currp.Y_top, (y_top + PSParams.yMiddleCell));
                    }
                }
            }

            // Looked up once here and placed for each stoyak inside the transaction below.
            FamilySymbol annotSymbolPipeLine = Helper.GetFamilySymbol(doc, "GS_Кабельная линия", "", "");

            // Sum of PowerRasch_kW over the drawn stoyaks only, shown as the building load at the
            // end.
            double rasch_kW_Vse5Stoyakov = 0;

            using Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString());
            // One transaction covers all vertical lines, cable annotations, breaker links and the
            // total text.
            tr.Start();
            foreach (FormCurRP rp in rpsFromShemaForm)
                foreach (FormData.RP.PSStoyak oneCurStoyak in rp.sts)
                {
                    if (oneCurStoyak.Y_top < 0) continue; //стояки без обозначения панелек не отображаем

                    // Vertical line from the top symbol row down to y 129 at xright - 3, where the
                    // stoyak's breaker and each symbol's short feed line also sit.
                    DrawShemaProvod(doc, oneCurStoyak.xright - 3, oneCurStoyak.Y_top, oneCurStoyak.xright - 3, 129, viewDrafting);
                    // Cable-line annotation at the foot of the stoyak with a fixed drawn length of
                    // 60 mm; the parameters below copy the stoyak's calculated values onto it.
                    FamilyInstance fpr = doc.Create.NewFamilyInstance(new XYZ(oneCurStoyak.xright - 3, 129, 0) / GSmartConsts.ft2mm, annotSymbolPipeLine, viewDrafting);
                    if (Helper.CSetGetParams.GetParam(fpr, "Длина линии", out Helper.parr))
                        Helper.parr.Set(60 / GSmartConsts.ft2mm);
                    if (Helper.CSetGetParams.GetParam(fpr, "Iк.з.", out Helper.parr))
                        Helper.parr.Set(oneCurStoyak.TokKZ);
                    if (Helper.CSetGetParams.GetParam(fpr, "Lф-о", out Helper.parr))
                        Helper.parr.Set(oneCurStoyak.Lmax2Floor_m / 304.8 * 2); // стояк это двойная линия туда-обратно
                    if (Helper.CSetGetParams.GetParam(fpr, "S", out Helper.parr))
                        Helper.parr.Set(oneCurStoyak.S);
                    if (Helper.CSetGetParams.GetParam(fpr, "Длина участка", out Helper.parr))
                        Helper.parr.Set(oneCurStoyak.Lmax2Floor_m / 304.8);

                    if (Helper.CSetGetParams.GetParam(fpr, "Маркировка", out Parameter p))
                        p.Set(oneCurStoyak.lineName);

                    // Load, current, moment and loss are rounded with Helper.RR3 or RR2 before
                    // being written, while the unrounded PowerRasch_kW goes into the total.
                    if (Helper.CSetGetParams.GetParam(fpr, "Расчетная нагрузка", out p))
                        p.Set(Helper.RR3(oneCurStoyak.PowerRasch_kW));

                    rasch_kW_Vse5Stoyakov += oneCurStoyak.PowerRasch_kW;

                    if (Helper.CSetGetParams.GetParam(fpr, "Коэффициент мощности", out p))
                        p.Set(oneCurStoyak.cosFi);
                    if (Helper.CSetGetParams.GetParam(fpr, "Расчетный ток", out p))
                        p.Set(Helper.RR2(oneCurStoyak.TokRasch));
                    if (Helper.CSetGetParams.GetParam(fpr, "Момент нагрузки", out p))
                        p.Set(Helper.RR2(oneCurStoyak.momentNagr));
                    if (Helper.CSetGetParams.GetParam(fpr, "Потеря напряжения", out p))
                        p.Set(Helper.RR2(oneCurStoyak.padenNapr_proc));
                    if (Helper.CSetGetParams.GetParam(fpr, FSKParams.FamilyParams.annotProvodMarka, out p))
                        p.Set(oneCurStoyak.markProv + " " + oneCurStoyak.provodSechInForm);

                    //Rактив при длине линии

                    double Ractiv = 0;
                    // Line resistance is computed only when the stoyak's calculation succeeded.
                    // Otherwise Ractiv stays 0, Rл is not written and the per-phase losses below
                    // are skipped.
                    if (oneCurStoyak.calcIsOK)
                    {
                        Ractiv = CCalculations.R_active(oneCurStoyak.Lmax2Floor_m, oneCurStoyak.ro, oneCurStoyak.S, oneCurStoyak.kolichKabLinij);
                        if (Helper.CSetGetParams.GetParam(fpr, "Rл", out Helper.parr))
                            Helper.parr.Set(Ractiv);
                    }

                    // Single-phase stoyaks show their own phase currents and a loss of I·2·R·cosφ
                    // per phase; e.g. L1tok 10, Ractiv 0.1 and cosφ 0.9 give 1.8.
                    if (oneCurStoyak.nFazQty == 1)
                    {
                        if (Helper.CSetGetParams.GetParam(fpr, "Расчетный ток, фаза 1", out p))
                            p.Set(oneCurStoyak.L1tok);
                        if (Helper.CSetGetParams.GetParam(fpr, "Расчетный ток, фаза 2", out p))
                            p.Set(oneCurStoyak.L2tok);
                        if (Helper.CSetGetParams.GetParam(fpr, "Расчетный ток, фаза 3", out p))
                            p.Set(oneCurStoyak.L3tok);
                        if (oneCurStoyak.calcIsOK)
                        {
                            double iiPWF1 = oneCurStoyak.L1tok * 2 * Ractiv * oneCurStoyak.cosFi;
                            if (Helper.CSetGetParams.GetParam(fpr, "Потеря напряжения, фаза 1", out p))
                                p.Set(iiPWF1);
                            double iiPWF2 = oneCurStoyak.L2tok * 2 * Ractiv * oneCurStoyak.cosFi;
                            if (Helper.CSetGetParams.GetParam(fpr, "Потеря напряжения, фаза 2", out p))
                                p.Set(iiPWF2);
                            double iiPWF3 = oneCurStoyak.L3tok * 2 * Ractiv * oneCurStoyak.cosFi;
                            if (Helper.CSetGetParams.GetParam(fpr, "Потеря напряжения, фаза 3", out p))
                                p.Set(iiPWF3);
                        }

                    }
                    else
                    {
                        // Any phase count other than 1 is treated as balanced three-phase, with
                        // TokRasch split equally over the phases; e.g. 30 gives 10 each.
                        double iiPWF1 = oneCurStoyak.TokRasch / 3;
                        if (Helper.CSetGetParams.GetParam(fpr, "Расчетный ток, фаза 1", out p))
                            p.Set(iiPWF1);
                        if (Helper.CSetGetParams.GetParam(fpr, "Расчетный ток, фаза 2", out p))
                            p.Set(iiPWF1);
                        if (Helper.CSetGetParams.GetParam(fpr, "Расчетный ток, фаза 3", out p))
                            p.Set(iiPWF1);
                        if (oneCurStoyak.calcIsOK)
                        {
                            double sqrt3 = Math.Sqrt(3);
                            // Three-phase loss uses √3 instead of 2: with 10 per phase, Ractiv 0.1
                            // and cosφ 0.9 it is 10 × 1.732 × 0.1 × 0.9 ≈ 1.56 for every phase.
                            double iiPWF3 = iiPWF1 * sqrt3 * Ractiv * oneCurStoyak.cosFi;
                            if (Helper.CSetGetParams.GetParam(fpr, "Потеря напряжения, фаза 1", out p))
                                p.Set(iiPWF3);
                            if (Helper.CSetGetParams.GetParam(fpr, "Потеря напряжения, фаза 2", out p))
                                p.Set(iiPWF3);
                            if (Helper.CSetGetParams.GetParam(fpr, "Потеря напряжения, фаза 3", out p))
                                p.Set(iiPWF3);
                        }
                    }

                }
            // Breakers made from a stoyak get the "3 фазы" flag, which is 1 only for nFazQty 3.
            // They are then linked both ways, so the stoyak knows its placed breaker instance and
            // its CZaschUstr.
            foreach (CZaschUstr zu in allZUs)
            {
                if (zu.stFromForm != null)
                {
                    if (Helper.CSetGetParams.GetParam(zu.famInstance, "3 фазы", out Parameter p))
                        p.Set(zu.stFromForm.nFazQty == 3 ? 1 : 0);

                    zu.stFromForm.avtomat = zu.famInstance;
                    zu.stFromForm.avtomatUstr = zu;
                }
            }

            double RaschNagrUzla = rasch_kW_Vse5Stoyakov;

            // The text offset scales with the view; at Scale 1 the total sits 7 mm below the
            // origin, at size 3.5.
            double sizeForGore = viewDrafting.Scale / GSmartConsts.ft2mm;
            DrawShemaText(viewDrafting, new XYZ(0, -7 * sizeForGore, 0), $"Нагрузка по зданию Pрасч={RaschNagrUzla.ToString("0.##")}кВт", 3.5);
            tr.Commit();
        }

        /// <summary>
        /// Creates a text note in the view and then applies font and size through ShemaText. An
        /// empty string becomes a single space so the note always has text, and without options the
        /// default text type id is used. Needs an open transaction.
        /// </summary>
        private static TextNote DrawShemaText(ViewDrafting draftingView, XYZ pText, string sText,
                                         double tSize, TextNoteOptions options = null)
        {
            TextNote t1 = null;
            var doc = draftingView.Document;
            string stex = sText == "" ? " " : sText;
            if (options == null)
                t1 = TextNote.Create(doc, draftingView.Id, pText, stex, defaultTypeId);
            else
                t1 = TextNote.Create(doc, draftingView.Id, pText, stex, options);
            ShemaText.setTextFontAndSize(doc, t1, tSize);
            return t1;
        }
        /// <summary>
        /// Draws one straight wire segment between two points given in millimetres and returns it.
        /// It places the vertical or horizontal family at p1, sets its length to the point
        /// distance, and rotates it from BasisY (vertical) or -BasisX (horizontal) onto p2 - p1.
        /// E.g. a line from y 300 down to 129 is 171 mm long and turned from +Y to -Y. Needs an
        /// open transaction.
        /// </summary>
        private static FamilyInstance DrawShemaProvod(Document doc, double p1x_am, double p1y_am,
                double p2x_am, double p2y_am, ViewDrafting draftingView)
        {//a - from, b - to
            XYZ p1X = new XYZ(p1x_am, p1y_am, 0);
            XYZ p2X = new XYZ(p2x_am, p2y_am, 0);
            // Equal x within 0.0001 counts as vertical, and every other segment uses the
            // horizontal family.
            bool vert = Helper.Eqq(p1x_am, p2x_am, 0.0001);
            var annSymb =
                vert ? Helper.GetFamilySymbol(doc, "GS_Вертикальный участок", "", "")
                     : Helper.GetFamilySymbol(doc, "GS_Горизонтальный участок", "", "");

            // Revit requires a symbol to be active before NewFamilyInstance can place it, and
            // activation needs the caller's open transaction.
            annSymb.Activate();
            FamilyInstance fiRP = null;

            // The distance in millimetres is converted to feet for the length parameter, whose
            // lookup result is used without a check, so each family must carry the parameter named
            // below.
            double len = p1X.DistanceTo(p2X) / GSmartConsts.ft2mm;
            fiRP = doc.Create.NewFamilyInstance(p1X / GSmartConsts.ft2mm, annSymb, draftingView);
            Helper.CSetGetParams.GetParam(fiRP, vert ? "Высота вертикального участка" : "Длина горизонатльного участка", out Parameter par);
            par.Set(len);
            if (vert)
                Helper.RotateElementDir2Dir(doc, fiRP, p1X / GSmartConsts.ft2mm, XYZ.BasisY, p2X - p1X);
            else
                Helper.RotateElementDir2Dir(doc, fiRP, p1X / GSmartConsts.ft2mm, -XYZ.BasisX, p2X - p1X);
            return fiRP;

        }
        /// <summary>
        /// When true, DrawBottomAndTop merges copied levels into their originals before drawing
        /// rows; the flag is static, so it affects every later drawing.
        /// </summary>
        public static bool unite_levels = false;

        //ширина колонки стояка по самому широкому обозначению на ней
        internal static void CalcStoyakWidths(List<FormData.RP.PSStoyak> sts)
        {
            // Each stoyak's width is the largest of minColumnWidth and the widths of its symbols;
            // classifications not handled below count as 0 and never widen the column.
            foreach (FormData.RP.PSStoyak st in sts)
            {
                double width = PSParams.minColumnWidth;
                foreach (MyELSE el in st.myELSEs)
                {
                    string classif = el.classifNagrNoPrefix;
                    double elWidth = 0;
                    if (PSHelper.Iss.isClassifEtagPanel(classif))
                    {
                        // Floor panels place their room panels three per column, so the width
                        // grows by 12 mm per column: width = 12·cols + 25 with cols = (rooms - 1)
                        // / 3 + 1. E.g. 7 rooms give 3 columns and 61 mm, 3 rooms give 1 column
                        // and 37 mm, and no rooms give 19 mm.
                        int roomsQty = el.nexts.Count;
                        if (roomsQty == 0) elWidth = 19;
                        else
                        {
                            roomsQty--;
                            int cols = roomsQty / 3 + 1;
                            elWidth = 3 + 10 * cols + 2 * (cols - 1) + 8 + 10 + 3 + 3;
                        }
                    }
                    else if (classif == "GS_Нагревательный элемент" || classif == "GS_Батарея аккумуляторная")
                    {
                        // Heating elements and batteries take a fixed 24 mm, matching the wider
                        // offset their Draw methods use.
                        elWidth = 24;
                    }
                    width = Math.Max(width, elWidth);
                }
                st.width_mm = width;
            }
        }

        /// <summary>
        /// Holds the computed layout of the bottom part, meaning the RPs, their Shinas and breakers
        /// and the neutral line, and draws it.
        /// </summary>
        public class Bottom
        {
            public BottomData data;
            public ViewDrafting viewDrafting;
            public Bottom() { data = new BottomData(); data.RPs = new();}
            /// <summary>
            /// Draws in one transaction each RP frame, each Shina and each breaker, filling in
            /// defaults where breaker data is missing, and then the neutral line. It returns the
            /// placed breakers in drawing order. Requires at least one RP and a set lineNPE, since
            /// the neutral line reads data.RPs[0].
            /// </summary>
            public List<CZaschUstr> BottomDraw(ViewDrafting viewDrafting, BottomData data)
            {
                Document doc = viewDrafting.Document;
                Parameter par = null;
                List<CZaschUstr> fiZaschUstr = new List<CZaschUstr>(); //чтобы потом указать режим под обоснованием

                // RP frames sit 18 mm right of and 14 mm above their left end.
                XYZ offsetXYZ = new XYZ(18, 14, 0) / GSmartConsts.ft2mm;
                using (Transaction t1 = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t1.Start();
                    foreach (Bottom.RP rp in data.RPs)
                    {
                        // An RP of zero length is not drawn, and its Shinas and breakers are
                        // skipped with it.
                        if (Helper.Eqq(rp.length,0,0.0001))
                            continue;
                        XYZ offset = new XYZ(rp.leftEnd_mm / GSmartConsts.ft2mm, 0, 0) + offsetXYZ;
                        FamilyInstance fi = doc.Create.NewFamilyInstance(offset, annotSymbolRP, viewDrafting);

                        if (Helper.CSetGetParams.GetParam(fi, "Имя панели", out par))
                            par.Set(rp.Name);

                        if (Helper.CSetGetParams.GetParam(fi, "Длина", out par))
                            par.Set(rp.length / GSmartConsts.ft2mm);

                        foreach (Bottom.RP.Shina sh in rp.shinas)
                        {
                            // A Shina's x is its left end, and its y is the RP's Y plus the fixed
                            // Shina.Y.
                            XYZ shp = new XYZ(sh.shLeftEnd_mm / GSmartConsts.ft2mm, rp.Y + Bottom.RP.Shina.Y, 0);
                            FamilyInstance fiSh = doc.Create.NewFamilyInstance(shp, annotSymbolShina, viewDrafting);
                            // Only Shinas other than the first of the whole diagram clear the
                            // "first" flag; the first keeps whatever the family defaults to.
                            if (sh.is1st == 0)
                            { 
                                if (Helper.CSetGetParams.GetParam(fiSh, "Первая шина", out par))
                                    par.Set(0);
                            }

                            if (Helper.CSetGetParams.GetParam(fiSh, "Длина шины", out par))
                                par.Set((sh.shRightEnd_mm - sh.shLeftEnd_mm) / GSmartConsts.ft2mm);

                            foreach (CZaschUstr zu in sh.ZUstrojstva)
                            {
                                // Breakers sit on the Shina line at the x given when each
                                // CZaschUstr was made; y uses Shina.Y alone, without the RP's Y.
                                XYZ zupXYZ = new XYZ(zu.X / GSmartConsts.ft2mm, Bottom.RP.Shina.Y, 0);
 
                                FamilyInstance zufi = doc.Create.NewFamilyInstance(zupXYZ, zu.annotSymbolUstr, viewDrafting);
                                zu.famInstance = zufi;
                                fiZaschUstr.Add(zu);

                                // Defaults apply where the form left values empty: 3P poles,
                                // characteristic C and nominal 50. Any pole text containing "1P"
                                // marks the breaker single-phase (0), and everything else
                                // three-phase (1).
                                string kolPol = zu.kolichPolus ?? "3P";
                                int n3faz = kolPol.Contains("1P") ? 0 : 1;
                                string charakterKa = zu.Charakter_ka ?? "C";
                                int nominTok = zu.nominTok == 0 ? 50 : zu.nominTok;
                                if (Helper.CSetGetParams.GetParam(zufi, CZaschUstr.kolichPolusPar, out par))
                                    par.Set(kolPol);
                                if (Helper.CSetGetParams.GetParam(zufi, CZaschUstr.Charakter_kaPar, out par))
                                    par.Set(charakterKa);
                                if (Helper.CSetGetParams.GetParam(zufi, CZaschUstr.predOtklSposParam, out par))
                                    par.Set(zu.predOtklSpos.ToString());
                                if (Helper.CSetGetParams.GetParam(zufi, CZaschUstr.n3fazasPar, out par))
                                    par.Set(n3faz);
                                if (Helper.CSetGetParams.GetParam(zufi, CZaschUstr.nominTokPar, out par))
                                    par.Set(nominTok.ToString());
                                // Product code, maker and mark are copied only for breakers linked
                                // to a stoyak.
                                if (zu.stFromForm != null)
                                {
                                    if (Helper.CSetGetParams.GetParam(zufi, "GS_Код изделия", out par))
                                        par.Set(zu.stFromForm.avtomatCodIzdel);
                                    if (Helper.CSetGetParams.GetParam(zufi, "GS_Завод-изготовитель", out par))
                                        par.Set(zu.stFromForm.avtomatProizv);
                                    if (Helper.CSetGetParams.GetParam(zufi, "GS_Марка", out par))
                                        par.Set(zu.stFromForm.avtomatKeyName);
                                }
                            }
                        }
                    }

                    // The neutral line starts at RPs[0].X plus lineNPE.X, which is 20 mm because
                    // RPs are built with X 0, at the neutral's fixed Y.
                    XYZ p1 = new XYZ((data.RPs[0].X + data.lineNPE.X) / GSmartConsts.ft2mm, (data.RPs[0].Y + Bottom.LineNPE.Y), 0);
                            FamilyInstance ff = doc.Create.NewFamilyInstance(p1, annotSymbolNPE, viewDrafting);
                    if (Helper.CSetGetParams.GetParam(ff, Bottom.LineNPE.lengthPar, out par))
                        par.Set(data.lineNPE.length / GSmartConsts.ft2mm);
                    t1.Commit();
                }
                return fiZaschUstr;
            }
            /// <summary>
            /// Neutral line under the panels, with X and length in millimetres and Y fixed and
            /// already in feet.
            /// </summary>
            public class LineNPE
            {
                public double length;
                public double X;
                public LineNPE(double length0, double X0, int indexRP = 0)
                {
                    length = length0;
                    X = X0;
                }
                public static string lengthPar = "Длина нейтрали";
                public static double Y = 17 / GSmartConsts.ft2mm;
            } //класс для линии нулевого провода на щите          
            /// <summary>
            /// Layout of one RP, with its ends and length in millimetres and its Shinas from left
            /// to right.
            /// </summary>
            public class RP
            {
                public string Name;
                public double length;
                public double leftEnd_mm;
                public double rightEnd_mm;
                public int index;
                public double X;
                public double Y;
                public List<Shina> shinas = new List<Shina>();
                public RP(string Name0, double length0, int index0, double X0, double Y0) //класс для однолинейки
                {
                    Name = Name0;
                    length = length0;
                    X = X0;
                    Y = Y0;
                    shinas = new List<Shina>();
                }

                public class Shina //класс для шин однолинейки
                {
                    public double length;
                    //первая или какая то другая и если какаято другая к какому значению цепляется по Х 0 или предыдущее
                    public int is1st;
                    public int tip;
                    public double X;
                    /// <summary>
                    /// Left and right ends in millimetres, set by DrawShemaBottom after
                    /// construction; BottomDraw draws the Shina from the left end with the
                    /// difference as its length.
                    /// </summary>
                    public double shLeftEnd_mm;
                    public double shRightEnd_mm;
                    public List<CZaschUstr> ZUstrojstva;

                    //хранят левый верхний угол
                    public Shina(double length0, int is1st0, double X0, int tip0 = 0)
                    {
                        length = length0;
                        is1st = is1st0;
                        tip = tip0;
                        ZUstrojstva = new List<CZaschUstr>();

                        // The first Shina's X is fixed at 20 mm converted to feet, and all others
                        // take X0.
                        X = is1st0 == 1 ? 20 / GSmartConsts.ft2mm : X0;
                    }
                    /// <summary>
                    /// Y of every Shina in feet, added to the RP's Y when the Shina is placed.
                    /// </summary>
                    public static double Y = 23.559 / GSmartConsts.ft2mm;
                }
            }
            /// <summary>
            /// Layout handed from DrawShemaBottom to BottomDraw.
            /// </summary>
            public class BottomData
            {
                public List<RP> RPs;
                public LineNPE lineNPE;
            }
        }        

        //код чисто для рисования
        public class DrawElement
        {
            /// <summary>
            /// Draws a floor panel symbol in its level row, its room panels to the left and a
            /// calculated section line per room, copying model values onto the symbols, all in one
            /// transaction. Section lines of rooms that have model wires are coloured green after
            /// the commit. Returns null without drawing if the model instance is no longer valid.
            /// </summary>
            public static FamilyInstance DrawFloorPanel(MyELSE floorP, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                if (!floorP.ModelFamInst.IsValidObject) return fi;

                // Ids of room section lines that have model wires, collected for colouring after
                // the transaction.
                List<ElementId> wiredRuns = [];

                List<MyELSE> nexts = floorP.nexts;
                int id = floorP.ModelId_int;
                int roomsQty = nexts.Count;

                Document doc = viewDrafting.Document;

                //место под панель этажную
                XYZ poz = new XYZ(xright - 6 - 5, ybottom + PSParams.yMiddleCell, 0);
                
                //место под обоснования разводки
                XYZ pp = new XYZ(xright - 6 - 10
                                 , ybottom + PSParams.yMiddleCell, 0);                
                // The panel symbol sits 11 mm left of xright and the room panels are laid out from
                // pp, 16 mm left of xright, both at the row's middle height.
                using var tran = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString());
                {
                    tran.Start();
                    FamilyInstance annotInstFloorPanel = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbolFloorPanel, viewDrafting);
                    fi = annotInstFloorPanel;

                    floorP.ShemaRoomId = annotInstFloorPanel.Id;
                    // The phase count is copied only when the model gives a positive value;
                    // otherwise floorP.nFazQty keeps its old value.
                    int nFazV = -1;
                    if (Helper.CSetGetParams.GetParamReadOnlyToo(floorP.ModelFamInst, "GS_Количество фаз", out Parameter par2))
                        nFazV = par2.AsInteger();
                    if (nFazV > 0)
                    {
                        floorP.nFazQty = nFazV;
                        if (Helper.CSetGetParams.GetParam(annotInstFloorPanel, "GS_Количество фаз", out Parameter par3))
                            par3.Set(nFazV);
                    }
                    string lname = "";
                    // The line name is copied only when the model instance has the parameter.
                    if (Helper.CSetGetParams.GetParam(floorP.ModelFamInst, FSKParams.LookupParams.fskLineName, out par2))
                    {
                        lname = par2.AsString();
                        if (Helper.CSetGetParams.GetParam(annotInstFloorPanel, FSKParams.LookupParams.fskLineName, out par2))
                            par2.Set(lname);
                    }
                    if (Helper.CSetGetParams.GetParam(annotInstFloorPanel, FSKParams.LookupParams.gsEtag, out Parameter par))
                        par.Set(floorP.LevelNameInRevit); 
                    if (Helper.CSetGetParams.GetParam(annotInstFloorPanel, "GS_Напряжение", out par))
                        par.Set(PSParams.ValOnVolt * PSParams.floorVolt); 
                    if (Helper.CSetGetParams.GetParam(annotInstFloorPanel, "GS_Обозначение", out par))
                        par.Set(floorP.FSK_ID_obozn);

                    // A short horizontal wire runs from xright - 3, where the stoyak's vertical
                    // line runs, to the panel side at xright - 6.
                    CPrincShemaDraw.DrawShemaProvod(doc, xright - 3, ybottom + PSParams.yMiddleCell, xright - 6, ybottom + PSParams.yMiddleCell, viewDrafting);

                    // Each room n is drawn by DrawRoomPanel in a slot chosen from n, and the ids
                    // of its drawn symbol and section line are stored on the room element.
                    for (int nn = 0; nn < roomsQty; nn++)
                    {
                        int roomId = nexts[nn].ModelId_int;
                        FamilyInstance oneRoomFI = nexts[nn].ModelFamInst;
                        var fis = DrawRoomPanel(doc, floorP, nexts[nn], nn, pp, viewDrafting);
                        nexts[nn].ShemaRoomId = fis.FIRoom.Id;
                        nexts[nn].ShemaRoomWireId = fis.FIRoomLine.Id;

                        int nFaz = 0;
                        if (Helper.CSetGetParams.GetParamReadOnlyToo(oneRoomFI, "GS_Количество фаз", out par)) {
                            nFaz = par.AsInteger();
                            nexts[nn].nFazQty = nFaz;
                            if (Helper.CSetGetParams.GetParam(fis.FIRoom, "GS_Количество фаз", out par))
                                par.Set(nFaz);
                        }
                        // Wires joining this floor panel and this room are matched with roomid and
                        // floorId in either order.
                        var runWires = CPrincShemaDraw.allWires.FindAll(x => (x.roomid == roomId && x.floorId == floorP.ModelId_int)
                                                                            || (x.floorId == roomId && x.roomid == floorP.ModelId_int));
                        if (runWires.Count > 0)
                        {
                            wiredRuns.Add(fis.FIRoomLine.Id);

                            double rasstojanie_rl = 0;
                            // Lengths are summed in feet and converted to metres once; a room with
                            // no wires never gets here, and its section keeps the family's values.
                            foreach (var wire in runWires)
                            {
                                // The wire length comes in the host's internal units, feet.
                                Helper.CSetGetParams.GetParamValue(wire.fi, FSKParams.FamilyParams.famRazmerDlina, out double l_ft, true);
                                rasstojanie_rl += l_ft;
                            }
                            if (Helper.CSetGetParams.GetParam(fis.FIRoomLine, "Длина расчетного участка", out Parameter par3))
                                par3.Set(rasstojanie_rl * GSmartConsts.ft2m);
                            if (Helper.CSetGetParams.GetParam(fis.FIRoomLine, "Количество фаз на участке", out Helper.parr))
                                Helper.parr.Set(nFaz);

                            // Every room's section uses a fixed 380 V and 10 kW. The moment is
                            // P·l, so 10 kW over 10 m gives 100.
                            double U_lin = 0;
                            U_lin = 380;
                            double P_rasch_kW = 0;
                            P_rasch_kW = 10;
                            if (Helper.CSetGetParams.GetParam(fis.FIRoomLine, "Расчетная мощность участка", out Helper.parr))
                                Helper.parr.Set(10);
                            double l_m = 0;
                            l_m = rasstojanie_rl * GSmartConsts.ft2m;
                            double M_nagr = 0;
                            M_nagr = P_rasch_kW * l_m;
                            if (Helper.CSetGetParams.GetParam(fis.FIRoomLine, "Момент нагрузки участка", out Helper.parr))
                                Helper.parr.Set(M_nagr);

                            double I_rasch = 0;
                            // Current from power in watts, the line voltage and the room's phase
                            // count; nFaz stays 0 when the room has no phase parameter.
                            I_rasch = CCalculations.Tok4LinNapr(P_rasch_kW*1000, U_lin, nFaz, 1);
                            if (Helper.CSetGetParams.GetParam(fis.FIRoomLine, "Расчетный ток участка", out Helper.parr))
                                Helper.parr.Set(Math.Round(I_rasch, 2));

                            // Voltage loss for the section from the current and the length in
                            // metres, with constants for the remaining arguments.
                            double U_paden_per_km = 0;
                            U_paden_per_km = CCalculations.PadenieNapr(nFaz, 0,
                                1, I_rasch,
                                l_m, 1, 1);
                            if (Helper.CSetGetParams.GetParam(fis.FIRoomLine, "Потеря напряжения участка", out Helper.parr))
                                Helper.parr.Set(Math.Round(U_paden_per_km, 2));
                        }
                    }


                    tran.Commit();
                }
                // Colouring runs after the commit and touches only the collected section lines.
                Helper.SetColor(doc, wiredRuns, new Color(0, 255, 0));
                return fi;
            }

            /// <summary>
            /// Places the light symbol 2.5 mm left of xright - 6 with a short detail line from
            /// xright - 3 to xright - 6, writes its designation and returns it. It runs in its own
            /// transaction, so it must not be called inside another.
            /// </summary>
            public static FamilyInstance DrawLight(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                // xright - 6 is where the feed line ends, and the symbol is shifted further left
                // from there.
                XYZ poz = new XYZ(xright - 6 - 2.5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbolLampa, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }
            /// <summary>
            /// Same layout and transaction as DrawLight, using the socket symbol.
            /// </summary>
            public static FamilyInstance DrawRozetka(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 2.5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbolRozetka, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }

            /// <summary>
            /// Like DrawLight, but the symbol is shifted 7.5 mm left of the line end;
            /// CalcStoyakWidths gives these elements a 24 mm column.
            /// </summary>
            public static FamilyInstance DrawNagrElem(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 7.5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbol_NagrElem, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }

            /// <summary>
            /// Uses the floor-panel symbol, shifted 5 mm left of the line end, and fills in only
            /// the designation.
            /// </summary>
            public static FamilyInstance DrawBKT(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbolFloorPanel, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }
            /// <summary>
            /// Also uses the floor-panel symbol with the same placement as DrawBKT, without the
            /// rooms and model values that DrawFloorPanel adds.
            /// </summary>
            public static FamilyInstance DrawPanelRaspred(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbolFloorPanel, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }
            /// <summary>
            /// Battery symbol with the same 7.5 mm shift used for heating elements.
            /// </summary>
            public static FamilyInstance DrawAkumul(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 7.5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbol_Akumul, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }
            /// <summary>
            /// Places annotSymbol_PGrAvOsv 5 mm left of the line end, following the DrawLight
            /// pattern.
            /// </summary>
            public static FamilyInstance DrawPGrAvOsv(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbol_PGrAvOsv, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }
            /// <summary>
            /// Places annotSymbol_PGrRabOsv 5 mm left of the line end, following the DrawLight
            /// pattern.
            /// </summary>
            public static FamilyInstance DrawPGrRabOsv(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbol_PGrRabOsv, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }
            /// <summary>
            /// Places annotSymbol_JATP 5 mm left of the line end, following the DrawLight pattern.
            /// </summary>
            public static FamilyInstance DrawPJATP(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbol_JATP, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }
            /// <summary>
            /// Places annotSymbol_RPPanel 2.5 mm left of the line end, following the DrawLight
            /// pattern.
            /// </summary>
            public static FamilyInstance DrawRP(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 2.5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbol_RPPanel, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }

            /// <summary>
            /// Places annotSymbol_JAUpr 2.5 mm left of the line end, following the DrawLight
            /// pattern.
            /// </summary>
            public static FamilyInstance DrawJAUpr(MyELSE me, double xright, double ybottom, ViewDrafting viewDrafting)
            {
                FamilyInstance fi = null;
                Document doc = viewDrafting.Document;

                XYZ poz = new XYZ(xright - 6 - 2.5d, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp = new XYZ(xright - 3, ybottom + PSParams.yMiddleCell, 0);
                XYZ pp2 = new XYZ(xright - 6, ybottom + PSParams.yMiddleCell, 0);
                Line l = Line.CreateBound(pp / GSmartConsts.ft2mm, pp2 / GSmartConsts.ft2mm);
                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    fi = doc.Create.NewFamilyInstance((poz) / GSmartConsts.ft2mm, annotSymbol_JAUpr, viewDrafting);
                    DetailCurve curve = doc.Create.NewDetailCurve(viewDrafting, l);
                    if (Helper.CSetGetParams.GetParam(fi, "GS_Обозначение", out Parameter par))
                        par.Set(me.FSK_ID_obozn);
                    t.Commit();
                }
                return fi;
            }

            /// <summary>
            /// Квартирный щиток и расчетный участок к нему
            /// </summary>
            /// <returns>Элементы которые нам нужны для дальнейшего рисования</returns>
            private static (FamilyInstance FIRoom, FamilyInstance FIRoomLine) DrawRoomPanel(Document doc2, MyELSE floor, MyELSE room,
                int nn, XYZ pp, ViewDrafting viewDrafting2)
            {
                // Room n goes to column n / 3 and row n % 3. Columns step 12 mm to the left from
                // 13 mm left of pp, and rows sit 10 mm above pp, level with it, or 10 mm below it.
                // E.g. n 4 gives column 1 and row 1, so the panel is 25 mm left of pp at its
                // height.
                int div3 = (nn / 3);
                int rem3 = (nn % 3);

                int j = div3;

                // secondmove_y is used only from column 3 on, where it is always 3.
                double secondmove_y = div3 < 3 ? (div3 + 1) * 1d : 3;
                double move_top_y = rem3 switch { 0 => 10, 1 => 0, _ => -10 };

                XYZ qu1 = new XYZ(pp.X - (13 + j * 12), pp.Y + move_top_y, 0);
                qu1 /= GSmartConsts.ft2mm;

                FamilyInstance fiRoom =
                doc2.Create.NewFamilyInstance(qu1, annotSymbolRoomPanel, viewDrafting2);
                string apartName = "";
                string s;
                // The designation comes from the room's fskID parameter, read-only values
                // included; without that parameter the panel shows a fixed placeholder text.
                if (Helper.CSetGetParams.GetParamReadOnlyToo(room.ModelFamInst, FSKParams.LookupParams.fskID, out Parameter par2))
                {
                    s = par2.AsString();
                } else s = null;
                apartName = s ?? "не определено";

                if (Helper.CSetGetParams.GetParam(fiRoom, "GS_Обозначение", out Parameter par))
                    par.Set(apartName);
                // Power and voltage are shared PSParams values scaled by their unit factors, so
                // they are the same for every room.
                if (Helper.CSetGetParams.GetParam(fiRoom, "GS_Номинальная мощность", out par))
                    par.Set(PSParams.ValOnWatt * PSParams.roomPowerW);
                if (Helper.CSetGetParams.GetParam(fiRoom, "GS_Напряжение", out par))
                    par.Set(PSParams.ValOnVolt * PSParams.roomVolt);
                if (Helper.CSetGetParams.GetParam(fiRoom, FSKParams.LookupParams.fskLineName, out par))
                    par.Set(floor.LineName);
                if (Helper.CSetGetParams.GetParam(fiRoom, FSKParams.LookupParams.gsEtag, out par))
                    par.Set(floor.LevelNameInRevit); 

                FamilyInstance fiRoomLine = null;
                // Rooms 0 to 8 use the section type named by n + 1 placed at pp, so types "1" to
                // "9" must exist. From room 9 on, type "9+n" is placed next to its room panel, 5.5
                // mm above the panel's row. E.g. room 9 (column 3, row 0) has its panel 49 mm left
                // of pp and 10 mm up, and its section 37 mm left and 15.5 mm up.
                if (j < 3)
                {
                    var annotSymbolRectangle = Helper.GetFamilySymbol(doc2, "GS_Расчетный участок", (nn + 1).ToString(), "");
                    fiRoomLine = doc2.Create.NewFamilyInstance(pp / GSmartConsts.ft2mm, annotSymbolRectangle, viewDrafting2);
                } else
                {
                    XYZ qu3 = new XYZ(pp.X - (13 + j * 12) + 12, pp.Y + move_top_y + 2.5 + secondmove_y, 0);
                    var annotSymbolRectangle = Helper.GetFamilySymbol(doc2, "GS_Расчетный участок", "9+n", "");
                    fiRoomLine = doc2.Create.NewFamilyInstance(qu3 / GSmartConsts.ft2mm, annotSymbolRectangle, viewDrafting2);
                }
                return (fiRoom,  fiRoomLine );
            }
        }
    }
}
