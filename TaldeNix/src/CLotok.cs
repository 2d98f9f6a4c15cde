using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Markup;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ellipse = System.Windows.Shapes.Ellipse;
using Color = System.Windows.Media.Color;

namespace TaldeNix
{
    /// <summary>
    /// Draws a tray cross-section on the form, packs cable circles into it bottom-up and creates a
    /// Revit text note listing the cable routes. Call Ini before any other method, since the others
    /// read the fields it sets.
    /// </summary>
    public class CLotok
    {
        /// <summary>
        /// Scale from model units to sketch pixels. It stays 1 until Ini sets it.
        /// </summary>
        private double koef = 1;
        private double lotok_model_ww;
        private double lotok_model_hh;
        /// <summary>
        /// Circles already placed. Each new cable is packed against these, so the list only grows
        /// for the life of the object.
        /// </summary>
        List<Krug4Provod> current_provs = new List<Krug4Provod>();
        private Autodesk.Revit.DB.Document doc;
        private XYZ point_in_3d;
        private Lotok LotokForm;

        private double ramka_left_margin = 0;
        private double ramka_bottom_margin = 0;

        /// <summary>
        /// Инициализация.
        /// </summary>
        /// <param name="lotokForm"></param>
        /// <param name="current_doc"></param>
        /// <param name="point_in_3d_"></param>
        /// <param name="lotok_ww"></param>
        /// <param name="lotok_hh"></param>
        public void Ini(Lotok lotokForm, Autodesk.Revit.DB.Document current_doc, Autodesk.Revit.DB.XYZ point_in_3d_, double lotok_ww, double lotok_hh)
        {
            LotokForm = lotokForm;

            doc = current_doc;
            point_in_3d = point_in_3d_;
            lotok_model_ww = lotok_ww;
            lotok_model_hh = lotok_hh;

            ramka_left_margin = LotokForm.lotok_eskiz.Margin.Left;
            ramka_bottom_margin = LotokForm.lotok_eskiz.Margin.Bottom;

            // The longer side of the tray keeps the sketch's preset size and the other side is
            // scaled to match. For example, a 200 x 50 tray on a 400 px wide sketch gives koef 2
            // and a height of 100 px.
            if (lotok_model_ww >= lotok_model_hh)
            {
                koef = lotokForm.lotok_eskiz.Width / lotok_model_ww;
                lotokForm.lotok_eskiz.Height = lotok_model_hh * koef;
            }
            else
            {
                koef = lotokForm.lotok_eskiz.Height / lotok_model_hh;
                lotokForm.lotok_eskiz.Width = lotok_model_ww * koef;
            }
            lotokForm.TextBlock_lotokHeight.Text = lotok_model_hh.ToString();
            lotokForm.TextBlock_lotokWidth.Text = lotok_model_ww.ToString();
            // Puts the height label level with the middle of the sketch, measured up from the
            // bottom of the grid.
            lotokForm.TextBlock_lotokHeight.Margin = new Thickness(10, 0, 0, lotokForm.lotok_eskiz.Margin.Bottom + lotokForm.lotok_eskiz.Height / 2 - lotokForm.TextBlock_lotokHeight.FontSize);

        }

        /// <summary>
        /// Метод для расчета все прводов в лотке.
        /// </summary>
        /// <param name="provoda"></param>
        public (ObservableCollection<Tprovod> rr, string FillCoefficient, string TotalWeightStr) ProvKrugsAndStrings(List<ModelProvod> provoda)
        { 
            ObservableCollection<Tprovod> provods = new ObservableCollection<Tprovod>();
            int counter = 0;
            double area_all_prov = 0;
            double sum_diams_pr_2 = 0;
            double sum_ws = 0;
            foreach (var pp in provoda)
            {
                // The fill ratio uses full circle areas, pi*d^2/4, summed over every cable. The
                // scaling by pi/4 is done once after the loop.
                sum_diams_pr_2 = sum_diams_pr_2 + pp.diam * pp.diam;
                sum_ws = sum_ws + pp.ud_ves;
                counter++;
                TextBlock numb = new TextBlock();
                numb.Text = counter.ToString(); // номер пп
                
                // A cable with zero diameter, or one that finds no place in the tray (wider than
                // it), still gets a row in the table but takes no space in the sketch.
                if (!Helper.Eqq(pp.diam, 0, 0.0001) && PlaceKrug(pp.diam, current_provs) is Krug4Provod p00)
                {
                    // area_all_prov is never changed from 0, so this shift adds nothing.
                    p00.centr_x = p00.centr_x + area_all_prov;
                    

                    Ellipse elk = CreateEllipse(p00.centr_x, p00.centr_y, p00.diam);                   
                    LotokForm.grid_row0.Children.Add(elk);
                    // Two-digit numbers are moved left so they stay centred in the circle.
                    double smesh_num = counter < 10 ? 0 : numb.FontSize * 0.3;
                    numb.Margin = new Thickness(ramka_left_margin + p00.centr_x * koef - 3 - smesh_num, 0, 0, LotokForm.lotok_eskiz.Margin.Bottom + p00.centr_y * koef - numb.FontSize/2 - 1);
                    numb.VerticalAlignment = VerticalAlignment.Bottom;                 
                    numb.HorizontalAlignment = HorizontalAlignment.Left;
                    LotokForm.grid_row0.Children.Add(numb);
                }

                Tprovod pprov = new Tprovod(numb.Text, pp.traceName, pp.tipCab, pp.tipSech, pp.diam.ToString(), pp.ud_ves.ToString());
                provods.Add(pprov);
            }
            sum_diams_pr_2 = sum_diams_pr_2 * Math.PI / 4;
            // Fill is cable area over width*height as a whole percent. For example, two 20 mm
            // cables give 628 over 100*50, which rounds to 13 %.
            string FillCoefficient = ((int)(Math.Round(sum_diams_pr_2 / lotok_model_ww / lotok_model_hh * 100))).ToString() + " %";
            string TotalWeightStr = (Math.Round(sum_ws, 2)).ToString() + " кг/м";
            return (provods, FillCoefficient, TotalWeightStr);
        }

        /// <summary>
        /// Метод для создания текстовой выноски
        /// </summary>
        public void Markirovka(ObservableCollection<Tprovod> provodsss)
        {
            string tst = "";
            foreach (var elt in provodsss)
            {
                if (tst == "")
                    tst = elt.TraceName;
                else
                    tst = tst + "\n" + elt.TraceName;
            }

            TextNote tone = null;
            // The note is committed in its own transaction before the leader is added in a second
            // one.
            using (Transaction t = new Transaction(doc, "Creating a Text note"))
            {
                XYZ xyz = point_in_3d;
                /*Получите TextNoteElement, выбрав объект textnote из базы данных.
                 * bd из базы данных revit, функция GetDefaultElementType возвращает идентификатор типа по умолчанию элемента указанного класса.
                 * Всегда есть хотя бы один тип TextNoteType, поэтому они используются для создания примечания TextNote в документе. 
                 */
                ElementId textId = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
                t.Start();
                tone = TextNote.Create(doc, doc.ActiveView.Id, xyz, tst, textId);
                // Moves the note 2 internal units along its base direction so the text does not
                // sit on the leader's end point.
                tone.Coord = tone.Coord + tone.BaseDirection * 2;
                /* В предыдущем коде мы используем TextNote:: Create метод.Мы предоставляем :
                    1. doc переменная базы данных Revit для создания заметки
                    2. doc.ActiveView.Id Текущий вид в Revit
                    3.XYZ Точка где находится текст в пространстве
                    4.Строковое содержимое заметки
                    5.Идентификатор типа текста
                    Возвращает TextNoteElement: то есть, заметка. */
                t.Commit();
            }

            using (Transaction trans = new Transaction(doc, "Creating a Text note2"))
            {
                trans.Start();
                Leader leader = tone.AddLeader(TextNoteLeaderTypes.TNLT_ARC_R);
                // The leader ends at the picked point, so the arc runs from the moved text back to
                // it.
                leader.End = point_in_3d;
                trans.Commit();
            }
        }

        /*
         Новый метод вычисляет позицию следующего 
         */
        private Krug4Provod PlaceKrug(double diam_mm, List<Krug4Provod> current_provs)
        {
            Krug4Provod rrr;
            // A zero diameter, or no place for the circle in the tray, returns null and places
            // nothing.
            if (Helper.Eqq(diam_mm, 0, 0.0001))
                rrr = null;
            else
            {
                double radius = diam_mm / 2;
                Krug4Provod curr_krug = null;
                if (current_provs.Count == 0)
                {
                    // The first circle sits in the bottom-left corner, touching the floor and the
                    // left wall.
                    curr_krug = new Krug4Provod(radius, radius, diam_mm, 1);
                    current_provs.Add(curr_krug);
                    rrr = curr_krug;
                }
                else
                { //создаем список стартовых точек с основным шагом по Х=радиус провода
                  //далее сдвигаемся по Х с шагом в половину радиуса провода, пока не дойдем до координаты (ширина_лотка - радиус)

                    List<double> krug_xcenters = new List<double>();
                    double krug_xcentr = radius;
                    double sh = radius / 2;
                    // The candidate X positions run from radius to width-radius in steps of
                    // radius/2, so the circle stays inside the side walls. The 0.0001 lets the
                    // last position land exactly on the wall.
                    while (krug_xcentr < lotok_model_ww - radius + 0.0001)
                    {
                        krug_xcenters.Add(krug_xcentr);
                        krug_xcentr = krug_xcentr + sh;
                    }

                    List<(double new_krug_X, double new_krug_Y)> yy0 = new List<(double new_krug_X, double new_krug_Y)>();
                    foreach (var new_krug_X in krug_xcenters)
                    {
                        //Список высот для заданной координаты Х, на которых можно будет разместить кружок
                        //минимальное возможное минимальное значение высоты = radius(радиус кружка)
                        List<(double ybb, Krug4Provod k)> ybb = new List<(double ybb, Krug4Provod k)>();
                        // The floor is always a candidate height, with a dummy circle of index 0
                        // as its source.
                        ybb.Add((radius, new Krug4Provod(0, 0, 0, 0)));

                        //цикл проходит по всем кружкам, уже размещенным в комнате.  Для заданной по Х точки краёв круга
                        foreach (Krug4Provod current_krug in current_provs)
                        {
                            double x_rast = Math.Abs(current_krug.centr_x - new_krug_X);   //растояние по Х между центрами кружков
                            double r_summ = current_krug.radius + radius; //сумма радиусов кружков
                            if (x_rast > r_summ)
                            {   //нет вариантов для такого положения, если с другими по Х точками
                                continue;
                            }

                            // This is the height offset at which the new circle touches
                            // current_krug at this X, from Pythagoras on the sum of the radii.
                            double yy = Math.Sqrt(r_summ * r_summ - x_rast * x_rast);
                            ybb.Add((current_krug.centr_y + yy, current_krug));
                            ybb.Add((current_krug.centr_y - yy, current_krug));
                        }
                        // Sorting by height in descending order makes the first entry the highest
                        // contact.
                        var ybb_sort = ybb.OrderByDescending(z => z.ybb).ToList();

                        //Для каждого из кружков, которые образуют выпуклый многоугольник,
                        //вычислим расстояния от него до других кружков, которые образуют многоугольник. Выберем минимальное.
                        //Этот кружок должен одновременно касаться обоих кружков

                        double new_krug_Y = ybb_sort[0].ybb;
                        if (ybb_sort.Count > 1)
                        {
                            // The two top heights coming from one circle means above and below the
                            // same neighbour. This fallback reads the unsorted list.
                            if (ybb_sort[0].k.index == ybb_sort[1].k.index) //совпали кружки
                                new_krug_Y = ybb[1].ybb;
                        }

                        //смотрим пересечения с кружками, которые лежат не на одном пограничном круге.
                        //то есть кружок получится как бы в подвешеном состоянии. Точка предложенная скриптом - не годится
                        bool all = true;
                        foreach (var krug in current_provs)
                        {
                            double rast = Math.Sqrt(((krug.centr_x - new_krug_X) * (krug.centr_x - new_krug_X)) + ((krug.centr_y - new_krug_Y) * (krug.centr_y - new_krug_Y)));
                            // The candidate is dropped if it overlaps any placed circle; a touching
                            // one passes, within 0.0001 of the sum of the radii.
                            if (rast < radius + krug.radius - 0.0001)
                            {
                                all = false;
                                break;
                            }
                        }
                        if (all)
                            yy0.Add((new_krug_X, new_krug_Y));
                    }
                    //выбираем первую подходящую точку (с наименьшей высотой)
                    if (yy0.Count == 0) return null; // провод шире лотка
                    double new_krug_X1 = yy0[0].new_krug_X;
                    double new_krug_Y1 = yy0[0].new_krug_Y;
                    foreach (var yyy in yy0)
                    {
                        double new_krug_X = yyy.new_krug_X;
                        double new_krug_Y = yyy.new_krug_Y;
                        // Picks the lowest height. A tie within 0.0001 keeps the earlier, leftmost
                        // X.
                        if (new_krug_Y < new_krug_Y1 - 0.0001)
                        {
                            new_krug_X1 = new_krug_X;
                            new_krug_Y1 = new_krug_Y;
                        }
                    }

                    // Each index is one more than the count before it, so indices start at 1 and
                    // stay unique within the list.
                    curr_krug = new Krug4Provod(new_krug_X1, new_krug_Y1, diam_mm, current_provs.Count + 1);
                    current_provs.Add(curr_krug);
                    rrr = curr_krug;
                }
            }

            return rrr;
        }

        /// <summary>
        /// Создаем эллипс для заданного по координатам центра и диаметру провода
        /// </summary>
        private Ellipse CreateEllipse(double xcentr, double ycentr, double diam)
        {
            Ellipse ell = new Ellipse();
            // WPF margins measure from the bottom-left, so the model Y is used as the bottom
            // offset. The circle's bounding box starts one radius before its centre.
            ell.Margin = new Thickness(ramka_left_margin + (xcentr - diam / 2) * koef, 0, 0, ramka_bottom_margin + (ycentr - diam / 2) * koef);
            ell.Width = diam * koef;
            ell.Height = diam * koef;
            ell.VerticalAlignment = VerticalAlignment.Bottom;
            ell.HorizontalAlignment = HorizontalAlignment.Left;
            ell.Stroke = new SolidColorBrush(Color.FromRgb(232, 77, 16));
            ell.StrokeThickness = 1;
            return ell;
        }

        /// <summary>
        /// Класс для работы с кабелями 
        /// </summary>        
        public class Krug4Provod
        {
            /// <summary>
            /// координаты центра на эскизе из доллбокса
            /// </summary>
            
            public double centr_x;
            public double centr_y;
            public double diam;
            public double radius;

            public int index;

            public Krug4Provod(double xx, double yy)
            {
                centr_x = xx;
                centr_y = yy;
            }

            public Krug4Provod(double xx, double yy, double dd)
            {
                centr_x = xx;
                centr_y = yy;
                diam = dd;
                radius = dd / 2;
            }

            /// <summary>
            /// Only this constructor sets index. The overload that leaves it at 0 is also the index
            /// the packer uses for the floor.
            /// </summary>
            public Krug4Provod(double xx, double yy, double dd, int id)
            {
                centr_x = xx;
                centr_y = yy;
                diam = dd;
                radius = dd / 2;
                index = id;
            }
        }

        public class Tprovod
        {
            public string Cod { get; set; }
            public string TraceName { get; set; }     
            public string TipCab { get; set; }
            public string TipSech { get; set; }
            public string Diam { get; set; }
            public string UdVes { get; set; }

            public Tprovod(string cod, string traceName, string  tipCab, string tipSech, string diam, string udves)
            {
                Cod = cod;
                TraceName = traceName;
                TipCab = tipCab;
                TipSech = tipSech;
                // Diameter and weight are held as display text with units attached.
                Diam = diam + " мм";
                UdVes = udves + " кг/м";
            }
        }
    }
}
