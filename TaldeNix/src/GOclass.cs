/*
 * Walks a tree of MyELSE nodes depth-first, appending each visited descendant, but never the start
 * node, to the shared static list allMyElse, which the caller must create beforehand because the
 * walk only appends to it.
 */
using System.Collections.Generic;
using System.Linq;

namespace TaldeNix
{
    public class GOclass
    {
        static public List<MyELSE> allMyElse;


        static public void Go(MyELSE mainNode)
        {
            foreach (MyELSE newMyElse in mainNode.nexts)
            {
                allMyElse.Add(newMyElse);
                Go(newMyElse);
            }
        }

        static public void GoNextc(MyELSE mainNode)
        {
            // Descends through the nexts of each nexts_c node, skipping the nexts_c nodes
            // themselves.
            var mns = mainNode.nexts_c.SelectMany(x => x.nexts);
            foreach (MyELSE newMyElse in mns)
            {
                allMyElse.Add(newMyElse);
                GoNextc(newMyElse);
            }
        }
        static public void GoGroup(MyELSE mainNode)
        {
            foreach (MyELSE newMyElse in mainNode.nexts)
            {
                allMyElse.Add(newMyElse);
                // A panel is still added to the list, but the nodes beyond it are not visited.
                if (!MyELSE.isPanel(newMyElse.ModelFamInst))
                    GoGroup(newMyElse);
            }
        }


    }
}
