using Autodesk.Revit.DB;

namespace TaldeNix
{
    /// <summary>
    /// При копировании из шаблона (KeySpecif.qt) одноименные типы не спрашиваются: без диалога
    /// берутся типы, уже имеющиеся в проекте.
    /// </summary>
    public class HideAndAcceptDuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }
}
