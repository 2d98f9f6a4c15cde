/*
 * Adds, checks, rebinds and removes project parameters through the document's parameter binding
 * map. CreationData carries a parameter's name, group, categories, instance-or-type choice and
 * optional GUID into the methods. CreateProjectParameters makes brand-new definitions in a
 * temporary shared parameter file. The Add methods instead look definitions up by group and name
 * in the current shared parameter file. Most failures are shown in a message box and end the call
 * rather than throwing. Revit needs an open transaction to change the binding map: DeleteParam,
 * ChangeType2Instance and the CheckAndCreate methods open their own, while the Add and Create
 * methods expect the caller to hold one.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.Revit.ApplicationServices;
using System.IO;

namespace PARMANAGE
{
    internal class ParameterManager
    {

        /// <summary>
        /// Класс для задания параметров для создания
        /// </summary>
        public class LocalDefinition
        {
            /// <summary>
            /// Присвоенное имя параметра
            /// </summary>
            public string name; 
            /// <summary>
            /// Name of the group in the shared parameter file where the Add methods look the
            /// parameter up. Only the constructor that takes fopGrName sets it; otherwise it stays
            /// null.
            /// </summary>
            public string fopGroupName;
            /// <summary>
            /// Тип параметра
            /// </summary>
            public ParameterType type; 
            /// <summary>
            /// Видимость относительно пользователя
            /// </summary>
            public bool visibility;
            /// <summary>
            /// Группа параметров
            /// </summary>
            public BuiltInParameterGroup buildInParamGroup; 
            /// <summary>
            /// Экземпляр или тип
            /// </summary>
            public bool inst;   
            public Guid guid;
            /// <summary>
            /// guid is applied only when this is true. Otherwise Revit assigns the GUID when the
            /// definition is created.
            /// </summary>
            public bool customGuid = false;

            // класс копирования
            protected LocalDefinition(LocalDefinition def)
            {
                name = def.name;
                type = def.type;
                visibility = def.visibility;
                buildInParamGroup = def.buildInParamGroup;
                inst = def.inst;
                guid = def.guid;
                customGuid = def.customGuid;
            }
            // по имени
            public LocalDefinition(string name_,
                ParameterType type_,
                bool visibility_,
                BuiltInParameterGroup bipgroup_,
                bool inst_)
            {
                name = name_;
                type = type_;
                visibility = visibility_;
                buildInParamGroup = bipgroup_;
                // Leaves guid empty and customGuid false, so a created definition gets a GUID
                // chosen by Revit.
                inst = inst_;
            }
            public LocalDefinition(string fopGrName,
                string name_,
                ParameterType type_,
                bool visibility_,
                BuiltInParameterGroup bipgroup_,
                bool inst_)
            {
                fopGroupName = fopGrName;
                name = name_;
                type = type_;
                visibility = visibility_;
                buildInParamGroup = bipgroup_;
                inst = inst_;
            }


            // по имени и GUID
            public LocalDefinition(string name_,
                ParameterType type_,
                bool visibility_,
                BuiltInParameterGroup bipgroup_,
                bool inst_,
                string guid_)
            {
                name = name_;
                type = type_;
                visibility = visibility_;
                buildInParamGroup = bipgroup_;
                inst = inst_;
                // A null or unparsable guid_, such as "abc", throws inside the Guid constructor
                // and is swallowed. customGuid then stays false, and the item behaves as if no
                // GUID had been given.
                try
                {
                    guid = new Guid(guid_);
                    customGuid = true;
                }
                catch { }
            }

            // по GUID
            public LocalDefinition(Guid guid_,
                string name_,
                ParameterType type_,
                bool visibility_,
                BuiltInParameterGroup bipgroup_,
                bool inst_)
            {
                guid = guid_;
                customGuid = true;
                name = name_;
                type = type_;
                visibility = visibility_;
                buildInParamGroup = bipgroup_;
                inst = inst_;
            }
        }

        /// <summary>
        /// Adds the set of categories the binding will cover. Each constructor forwards to the
        /// matching base overload and then stores the set.
        /// </summary>
        public class CreationData : LocalDefinition
        {
            public CategorySet category;

            public CreationData(string name_,
                ParameterType type_,
                bool visibility_,
                CategorySet category_,
                BuiltInParameterGroup bipgroup_,
                bool inst_) : base(name_, type_, visibility_, bipgroup_, inst_)
            {
                category = category_;
            }

            public CreationData(string name_,
                ParameterType type_,
                bool visibility_,
                CategorySet category_,
                BuiltInParameterGroup bipgroup_,
                bool inst_,
                string guid_) : base(name_, type_, visibility_, bipgroup_, inst_, guid_)
            {
                category = category_;
            }

            public CreationData(Guid guid_,
                string name_,
                ParameterType type_,
                bool visibility_,
                CategorySet category_,
                BuiltInParameterGroup bipgroup_,
                bool inst_) : base(guid_, name_, type_, visibility_, bipgroup_, inst_)
            {
                category = category_;
            }

            public CreationData(string fopGroupName_, 
                string name_,
                ParameterType type_,
                bool visibility_,
                CategorySet category_,
                BuiltInParameterGroup bipgroup_,
                bool inst_) : base (fopGroupName_, name_, type_, visibility_, bipgroup_, inst_)
            {
                category = category_;
            }
        }

        /// <summary>
        /// Filled by GetProjectParameterData, which sets only Definition, Name and Binding. The
        /// shared-status flags and GUID keep their defaults there.
        /// </summary>
        public class ProjectParameterData
        {
            public Definition Definition = null;
            public ElementBinding Binding = null;

            public string Name = null;
            public bool IsSharedStatusKnown = false;
            public bool IsShared = false;
            public string GUID = null;
        }

        /// <summary>
        /// Points the application at a new empty shared parameter file, creates one group in it and
        /// a definition per item, binds each definition, then restores the previous file path and
        /// deletes the temporary file. Items whose binding fails are reported and skipped, and the
        /// loop continues.
        /// </summary>
        public static void CreateProjectParameters(
            Autodesk.Revit.ApplicationServices.Application app, List<CreationData> prs)
        {
            string origFile = app.SharedParametersFilename;
            // GetTempFileName already creates a file; adding ".txt" gives a different path, so the
            // next line creates that file empty. OpenSharedParameterFile needs the file to exist.
            string tempFile = Path.GetTempFileName() + ".txt";

            using (System.IO.File.Create(tempFile)) { }

            // Сoздать временный ФОП
            app.SharedParametersFilename = tempFile;
            Binding binding = null;

            // The group is looked up again by this same name below when each definition is
            // created.
            DefinitionGroup dg = app.OpenSharedParameterFile().Groups.Create("TemporaryDefintionGroup");
            foreach (CreationData prd in prs)
            {
                ExternalDefinitionCreationOptions od =
                    new ExternalDefinitionCreationOptions(prd.name, prd.type)
                    { Visible = prd.visibility, UserModifiable = true };
                if (prd.customGuid)
                {
                    od.GUID = prd.guid;
                }
                ExternalDefinition definition =
                    app.OpenSharedParameterFile().Groups.get_Item("TemporaryDefintionGroup").Definitions.Create(od) as ExternalDefinition;

                try
                {
                    // A type binding is always built first and replaced when inst is set. If a
                    // call throws, the item is reported and left unbound.
                    binding = app.Create.NewTypeBinding(prd.category);

                    if (prd.inst) { binding = app.Create.NewInstanceBinding(prd.category); }
                }

                catch { binding = null; }

                if (binding == null)
                {
                    System.Windows.MessageBox.Show($"Ошибка байндинга для набора категорий {prd.category}");
                    continue;
                }


                // Bindings go into the active UI document's map, whatever document the caller is
                // working on.
                BindingMap map = new UIApplication(app).ActiveUIDocument.Document.ParameterBindings;
                map.Insert(definition, binding, prd.buildInParamGroup);
            }

            // вернуть настоящий ФОП
            app.SharedParametersFilename = origFile;
            File.Delete(tempFile);
        }
        /// <summary>
        /// For each item, looks up an existing definition by group and name in the current shared
        /// parameter file and binds it to the item's categories. The first missing definition or
        /// failed binding shows a message and returns. Items inserted before that point stay in the
        /// map.
        /// </summary>
        public static void AddProjectParameters(
            Autodesk.Revit.ApplicationServices.Application app, List<CreationData> prs)
        {
            Binding binding = null;

            

            DefinitionFile hsfile = app.OpenSharedParameterFile();
            if (hsfile == null)
            {
                System.Windows.MessageBox.Show("ФОП не найден");
                return;
            }
            else
            {
                foreach (CreationData prd in prs)
                {
                    ExternalDefinition definition = null;
                    try
                    {
                        // A missing group or name leaves definition null or makes this chain
                        // throw. Either way the code ends at the message below.
                        definition =
                            hsfile.Groups.get_Item(prd.fopGroupName).Definitions.get_Item(prd.name) as ExternalDefinition;
                    }
                    catch { }
                    if (definition == null)
                    {
                        System.Windows.MessageBox.Show("В ФОПе не найдены группа " + prd.fopGroupName + " и параметр " + prd.name);
                        return;
                    }
                    


                    try
                    {
                        // Unlike CreateProjectParameters, only one binding kind is built, chosen
                        // by inst.
                        if (!prd.inst) { binding = app.Create.NewTypeBinding(prd.category); }
                        else { binding = app.Create.NewInstanceBinding(prd.category); }

                    }
                    catch { binding = null; }

                    // A failed call clears binding, so the previous item's binding cannot pass
                    // this check.
                    if (binding == null)
                    {
                        System.Windows.MessageBox.Show($"Ошибка байндинга для набора категорий {prd.category}");
                        return;
                    }

                    // вставляем определение в файл проекта

                    BindingMap map =
                        new UIApplication(app).ActiveUIDocument.Document.ParameterBindings;
                    map.Insert(definition, binding, prd.buildInParamGroup);
                }
            }
        }

        /// <summary>
        /// Binds a single definition from the shared parameter file into doc's own map. Only the
        /// group and name, inst, categories and parameter group of pr are used; its ParameterType
        /// and GUID play no part.
        /// </summary>
        public static void AddProjectParameter(
            Autodesk.Revit.DB.Document doc, CreationData pr)
        {
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;

            Binding binding = null;
            DefinitionFile hsfile = app.OpenSharedParameterFile();
            //чтоб работало на пк без ФОПа
            if (hsfile == null)
            {
                // When no shared parameter file is set, this switches the application to a fixed
                // file path. The setting stays in place after the call.
                app.SharedParametersFilename = "C:\\ProgramData\\G-SMART\\ФОП2019.txt";
                hsfile = app.OpenSharedParameterFile();
                if (hsfile == null)
                {
                    System.Windows.MessageBox.Show("ФОП не найден");
                    return;
                }
            }
            ExternalDefinition definition = null;
            try
            {
                definition =
                    hsfile.Groups.get_Item(pr.fopGroupName).Definitions.get_Item(pr.name) as ExternalDefinition;
            }
            catch { }
            if (definition == null)
            {
                System.Windows.MessageBox.Show("В ФОПе не найдены группа " + pr.fopGroupName + " и параметр " + pr.name);
                return;
            }


            try
            {
                // An exception here leaves binding at its initial null, which the check below
                // reports.
                if (!pr.inst) { binding = app.Create.NewTypeBinding(pr.category); }
                else { binding = app.Create.NewInstanceBinding(pr.category); }

            }
            catch { }

            if (binding == null)
            {
                System.Windows.MessageBox.Show($"Ошибка байндинга для набора категорий {pr.category}");
                return;
            }

            // вставляем определение в файл проекта

            BindingMap map =
                doc.ParameterBindings;
            map.Insert(definition, binding, pr.buildInParamGroup);
        }

        /// <summary>
        /// Scans every binding in the map and returns true when any bound definition's name equals
        /// parName exactly, using case-sensitive ordinal comparison. The group is not considered,
        /// so any same-named parameter counts.
        /// </summary>
        public static bool CheckParam(Document doc, string parName)
        {
            BindingMap map = doc.ParameterBindings;

            // Получение определения через итератор связок
            DefinitionBindingMapIterator iterator = map.ForwardIterator();

            // Сброс по умолчанию
            iterator.Reset();

            // Цикл по итератору
            while (iterator.MoveNext())
            {
                Autodesk.Revit.DB.Definition definition = iterator.Key;
                if (definition != null && definition.Name == parName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the first binding whose definition name matches, inside its own transaction. The
        /// result is true as soon as a match is found. Any exception from the lookup or the removal
        /// is shown in a message box and is not rethrown.
        /// </summary>
        public static bool DeleteParam(Document doc, string parName)
        {
            Autodesk.Revit.DB.Definition definition = null;
            bool IsSucces = false;
            try
            {
                
                BindingMap map = doc.ParameterBindings;

                // Получение определения через итератор связок
                DefinitionBindingMapIterator iterator = map.ForwardIterator();

                // Сброс по умолчанию
                iterator.Reset();

                // Цикл по итератору
                while (iterator.MoveNext())
                {
                    if (iterator.Key != null && iterator.Key.Name.Equals(parName))
                    {
                        definition = iterator.Key;
                        IsSucces = true;
                        break;
                    }
                        
                }
                if (definition != null)
                {
                    // The transaction name is just a number derived from a new GUID's hash.
                    using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        tr.Start();
                        map.Remove(definition);
                        tr.Commit();
                    }
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return IsSucces;
        }

        /// <summary>
        /// Binds the named shared parameter to the Electrical Equipment category as an instance
        /// parameter in the Data group. The local inst fills the visibility argument, and the
        /// trailing true is what makes it an instance binding. The LoadClassification type is
        /// stored in CreationData, but AddProjectParameter never reads it.
        /// </summary>
        public static void CreateParam2(Document doc, string fopGrName, string fopParName)
        {
            //добавление общих параметров для грфодоборудования
            CategorySet catset = doc.Application.Create.NewCategorySet();

            Category cat = doc.Settings.Categories.get_Item(BuiltInCategory.OST_ElectricalEquipment);
            catset.Insert(cat);

            bool inst = true;
            AddProjectParameter(doc,
                new CreationData(fopGrName, fopParName, ParameterType.LoadClassification, inst, 
                catset, BuiltInParameterGroup.PG_DATA, true));
            
        }

        /// <summary>
        /// Same as the overload above, except it records the caller's type. That type is likewise
        /// unused by the lookup, which takes the definition's real type from the file.
        /// </summary>
        public static void CreateParam2(Document doc, string fopGrName, string fopParName, ParameterType parTipDannyh)
        {
            //добавление общих параметров для грфодоборудования
            CategorySet catset = doc.Application.Create.NewCategorySet();

            Category cat = doc.Settings.Categories.get_Item(BuiltInCategory.OST_ElectricalEquipment);
            catset.Insert(cat);

            bool inst = true;
            AddProjectParameter(doc,
                new CreationData(fopGrName, fopParName, parTipDannyh, inst,
                catset, BuiltInParameterGroup.PG_DATA, true));

        }

        /// <summary>
        /// A caller-supplied catset takes priority, and cats is then ignored. Otherwise a new set
        /// is built from cats. The result is always an instance binding in bipGroup.
        /// </summary>
        public static void CreateParam3(Document doc, string FOPgroupName, string FOPparName, List<BuiltInCategory> cats, ParameterType parType,
            BuiltInParameterGroup bipGroup, CategorySet catset = null)
        {
            CategorySet catSet = catset;
            if (catSet == null)
            {
                catSet = doc.Application.Create.NewCategorySet();

                foreach (BuiltInCategory b in cats)
                {
                    Category cat = doc.Settings.Categories.get_Item(b);
                    catSet.Insert(cat);
                }
            }
            

            bool inst = true;
            AddProjectParameter(doc,
                new CreationData(FOPgroupName, FOPparName, parType, inst, 
                catSet, bipGroup, true));

        }

        /// <summary>
        /// Wraps all additions in one transaction. Names already bound are skipped, whatever their
        /// group, and the rest go through the LoadClassification overload of CreateParam2.
        /// </summary>
        public static void CheckAndCreateParams___(Document doc, List<(string, string)> GrParNames)
        {
            using (Transaction ts = new Transaction(doc, "Создание_параметров"))
            {

                ts.Start();
                foreach ((string, string) t in GrParNames)
                {
                    string fopGroup = t.Item1;
                    string fopParam = t.Item2;

                    if (!CheckParam(doc, fopParam))
                    {
                        ParameterManager.CreateParam2(doc, fopGroup, fopParam);
                    }
                }
                ts.Commit();
            }
        }

        /// <summary>
        /// Same as the method above, but each tuple also carries the type passed on to
        /// CreateParam2.
        /// </summary>
        public static void CheckAndCreateParams(Document doc, List<(string, string, ParameterType)> GrParNames)
        {
            using (Transaction ts = new Transaction(doc, "Создание_параметров"))
            {

                ts.Start();
                foreach ((string, string, ParameterType) t in GrParNames)
                {
                    string fopGroup = t.Item1;
                    string fopParam = t.Item2;
                    ParameterType pType = t.Item3;

                    if (!CheckParam(doc, fopParam))
                    {
                        ParameterManager.CreateParam2(doc, fopGroup, fopParam, pType);
                    }
                }
                ts.Commit();
            }
        }

        /// <summary>
        /// Confirms the named definition exists in the shared parameter file, then returns a new
        /// instance binding over catset without inserting anything. It returns null after showing a
        /// message if the file, the definition or the binding is missing.
        /// </summary>
        public static InstanceBinding CreateInstBinding(Document doc, string fopGroupName, string fopParName, CategorySet catset)
        {
            
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;

            InstanceBinding binding = null;
            DefinitionFile hsfile = app.OpenSharedParameterFile();
            if (hsfile == null)
            {
                System.Windows.MessageBox.Show("ФОП не найден");
                return null;
            }

            ExternalDefinition definition = null;
            try
            {
                definition =
                    hsfile.Groups.get_Item(fopGroupName).Definitions.get_Item(fopParName) as ExternalDefinition;
            }
            catch { }
            if (definition == null)
            {
                System.Windows.MessageBox.Show("В ФОПе не найдены группа " + fopGroupName + " и параметр " + fopParName);
                return null;
            }
            try
            {
                binding = app.Create.NewInstanceBinding(catset);
            }
            catch { }

            if (binding == null)
            {
                System.Windows.MessageBox.Show($"Ошибка байндинга для набора категорий {catset}");
                return null;
            }

            return binding;
        }

        /// <summary>
        /// Turns an existing type binding into an instance binding over the same categories. It
        /// requires the parameter to be in the shared parameter file and currently bound as a type
        /// parameter.
        /// </summary>
        public static void ChangeType2Instance(Document doc, string parname)
        {
            Autodesk.Revit.ApplicationServices.Application app = doc.Application;
            DefinitionFile hsfile = app.OpenSharedParameterFile();

            // First throws InvalidOperationException when no group in the file holds parname. The
            // first matching group wins if several do.
            DefinitionGroup dg = hsfile.Groups.First<DefinitionGroup>(x => x.Definitions.get_Item(parname) != null);
            Definition definition = dg.Definitions.get_Item(parname);


            BindingMap map =
                doc.ParameterBindings;

            TypeBinding oldBind = map.get_Item(definition) as TypeBinding;
            CategorySet catSet = oldBind.Categories;

            InstanceBinding newBind = CreateInstBinding(doc, dg.Name, parname, catSet);



            using (Transaction ts = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
            {
                ts.Start();
                // ReInsert keeps the definition and replaces its binding in place, inside a
                // transaction of its own.
                map.ReInsert(definition, newBind);
                ts.Commit();
            }
        }


        /// <summary>
        /// Lists every definition and its binding from a project document's map, in iterator order.
        /// It throws for a null document or a family document.
        /// </summary>
        public static List<ProjectParameterData> GetProjectParameterData(Document doc)
        {
            if (null == doc)
            {
                throw new ArgumentNullException("doc");
            }

            if (doc.IsFamilyDocument)
            {
                throw new Exception("doc can not be a family document.");
            }
            List<ProjectParameterData> a = new List<ProjectParameterData>();

            BindingMap bm = doc.ParameterBindings;

            // Get definition through bindings iterate

            DefinitionBindingMapIterator iterator = bm.ForwardIterator();

            iterator.Reset();

            while (iterator.MoveNext())
            {
                ProjectParameterData item = new ProjectParameterData();

                item.Definition = iterator.Key;

                item.Name = iterator.Key.Name;

                // Instance and type bindings both derive from ElementBinding, so either kind is
                // kept.
                item.Binding = iterator.Current as ElementBinding;
                a.Add(item);

            }
            return a;
        }


    }
}
