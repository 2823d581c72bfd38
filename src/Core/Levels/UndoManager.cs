/*
 * Keeps an undo/redo history of a level as a list of cloned element snapshots, plus a cursor
 * (m_CurrentIndex) pointing at the snapshot that matches the live graph. AddNewEvent compares the
 * live ElementGraphManager with the snapshot under the cursor; only if they differ does it drop
 * any redo entries, append a fresh clone and count a move. Undo and Redo move the cursor, rebuild
 * the graph from the chosen snapshot through SetInst, and take back or give back the coins
 * recorded for that step. Init must run before Update or SetActive, which use the buttons it
 * creates, and Kill releases the lists and buttons.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Skins;

using Button = TalreLin.Geometry.Display.Buttons.Button;

namespace TalreLin.Geometry.Core.Levels
{
    public class UndoManager
    {
        private readonly LevelController levelController;

        /// <summary>
        /// Index into m_LLElt of the snapshot the graph currently shows; entries after it are the
        /// redo steps.
        /// </summary>
        public int m_CurrentIndex;
        public List<List<ElementBase>> m_LLElt;
        /// <summary>
        /// Entry k holds the coins gained while going from snapshot k to snapshot k+1, so Undo and
        /// Redo can reverse or replay them.
        /// </summary>
        private List<int> m_LCoinsGain;
        /// <summary>
        /// Coins gained since the last recorded snapshot; moved into m_LCoinsGain and reset by
        /// AddNewEvent.
        /// </summary>
        private int m_CrtCoinsGain;

        private Button m_BtUndo;
        private Button m_BtRedo;


        public UndoManager(LevelController _inst)
        {
            m_CurrentIndex = 0;

            levelController = _inst;
            m_LLElt = new List<List<ElementBase>>(); // memory
            m_LCoinsGain = new List<int>();
            // Seeds the slot for step 0, so the first AddNewEvent has an entry to write its coin
            // total into.
            m_LCoinsGain.Add(0);
            m_CrtCoinsGain = 0;
        }

        public void Init()
        {
            //.............init button...............//
            m_BtUndo = new Button("Undo", new Vector2(0.7910156f, 0.07421875f), new Vector2(77, 89));
            // Handlers run in subscription order, so the graph is restored before ResetEltMesh
            // rebuilds the meshes.
            m_BtUndo.InputUp += Undo;
            m_BtUndo.InputUp += LevelController.instance.elementGraphManager.ResetEltMesh;
            m_BtRedo = new Button("Redo", new Vector2(0.8408203f, 0.07421875f), new Vector2(74, 89));
            m_BtRedo.InputUp += Redo;
            m_BtRedo.InputUp += LevelController.instance.elementGraphManager.ResetEltMesh;

            m_BtUndo.texture = (Texture2D)Resources.Load("Std/Tex/Button2/ArrowLeft");
            m_BtRedo.texture = (Texture2D)Resources.Load("Std/Tex/Button2/ArrowRight");

            //-----------add the button to the button manager-----------//
            if (LevelController.instance.inputMode == LevelController.InputMode.Button && levelController.mode != LevelController.Mode.Porte)
            {
                // The buttons are built in every mode but are registered with the ButtonManager
                // only in button input mode outside Porte mode.
                ButtonManager.Instance.AddButton(m_BtUndo, "");
                ButtonManager.Instance.AddButton(m_BtRedo, "");
            }
        }

        public void SetActive(bool _IsActive)
        {
            m_BtUndo.active = _IsActive;
            m_BtRedo.active = _IsActive;
        }


        /// <summary>
        /// Counts every top-level element, plus the sub-elements of each cargo element; for
        /// example, a plain element and a cargo holding 3 sub-elements give 1 + (3 + 1) = 5.
        /// </summary>
        private int GetNbrElt(List<ElementBase> _LElt) //calcul le nombre d'element dans un model
        {
            int lNbr = 0;

            for (int i = 0; i < _LElt.Count; i++)
            {
                if (_LElt[i].GetType().IsSubclassOf(typeof(ElementCargoBase)))
                {
                    ElementCargoBase lElt = ((ElementCargoBase)_LElt[i]);
                    lNbr += lElt.GetNbSubElt();
                }
                lNbr++;
            }
            return lNbr;
        }

        //mise a jour de l'update
        public void Update()
        {
            // With 3 snapshots, redo is greyed only at index 2 and undo only at index 0.
            m_BtRedo.IsGreyed = m_CurrentIndex == m_LLElt.Count - 1 || m_LLElt.Count == 0;//grisage du bouton en fonction du nombre d'event precedent/suivant
            m_BtUndo.IsGreyed = m_CurrentIndex < 1 || m_LLElt.Count == 0;

            if (levelController.state == LevelController.State.Won) // la visibilité des bout undo&redo
                m_BtRedo.IsVisible = m_BtUndo.IsVisible = false;
        }

        //recuperation d'une list d'element a partir du element graph manager
        public List<ElementBase> GetLEltFromGraph(ElementGraphManager _graph)
        {
            List<ElementBase> lLelt = new List<ElementBase>();
            for (int i = 0; i < _graph.GetEltCount(); i++)
            {
                lLelt.Add(_graph.GetElt(i));
            }
            return lLelt;
        }

        //clone d'une list de element a partir du elment graph manager
        public List<ElementBase> CloneLEltFromGraph(ElementGraphManager _graph)
        {
            List<ElementBase> lLelt = new List<ElementBase>();
            for (int i = 0; i < _graph.GetEltCount(); i++)
            {
                lLelt.Add(_graph.GetElt(i).Clone());
            }
            return lLelt;
        }

        /// <summary>
        /// Flattens a list for comparison: each cargo element is replaced by its existing
        /// sub-elements, and the cargo itself is not kept. The result is a new list, so removing
        /// items from it never touches a stored snapshot.
        /// </summary>
        private List<ElementBase> GetSubLEltFromLElt(List<ElementBase> _lelt)
        {
            List<ElementBase> lLsubelt = new List<ElementBase>();
            for (int i = 0; i < _lelt.Count; i++)
            {
                if (_lelt[i].GetType().IsSubclassOf(typeof(ElementCargoBase)))
                {
                    lLsubelt.AddRange(((ElementCargoBase)_lelt[i]).GetLExistingSubElt());
                }
                else
                {
                    lLsubelt.Add(_lelt[i]);
                }
            }

            return lLsubelt;
        }

        //comparaison entre dex list element grace a l'operator comparaison
        private bool CompareLElt(List<ElementBase> _l1, List<ElementBase> _l2)
        {
            // Two empty lists compare equal, because the loop never runs and the second list is
            // already empty.
            List<ElementBase> lLsub1 = GetSubLEltFromLElt(_l1);
            List<ElementBase> lLsub2 = GetSubLEltFromLElt(_l2);

            // Each match is removed from the second list, so duplicates have to match one for one.
            // An entry left over in the second list (an element deleted since) makes them differ.
            for (int i = 0; i < lLsub1.Count; i++)
            {
                bool IsIn = false;
                for (int j = 0; j < lLsub2.Count && !IsIn; j++)
                {
                    if (lLsub1[i].IsSamePlace(lLsub2[j]) && lLsub1[i].GetState() == lLsub2[j].GetState())
                    {
                        lLsub2.RemoveAt(j);
                        IsIn = true;
                    }
                }

                if (!IsIn)
                {
                    return false;
                }
            }

            return lLsub2.Count == 0;
        }



        //ajout d'une serie d'event a la liste des event
        public void AddNewEvent()//fait appel a un nouveau clone du gestionnaire de element et le compare a l'ancien historique 
        {
            // The live elements are compared without cloning, so a clone is made only when a new
            // step is really recorded.
            List<ElementBase> lLSubRef = GetLEltFromGraph(levelController.elementGraphManager);

            // Does nothing while the history is empty, so a first snapshot has to be in place
            // first (for example through LoadHistory).
            if (m_LLElt.Count > 0 && !CompareLElt(lLSubRef, m_LLElt[m_CurrentIndex]))
            {
                List<ElementBase> lLeltInst = CloneLEltFromGraph(levelController.elementGraphManager);
                //suppresion des futurs historique lorqsqu'on veut etablir un new event
                for (int i = 0; i < m_LLElt.Count; i++)
                {
                    if (i > m_CurrentIndex)
                    {
                        // Stepping i back after each removal keeps the scan on the same position;
                        // with 5 snapshots and the cursor at 1, snapshots 2, 3 and 4 are dropped.
                        m_LLElt.Remove(m_LLElt[i]);
                        i--;
                    }
                }

                m_LLElt.Add(lLeltInst);
                m_CurrentIndex = m_LLElt.Count - 1;

                // Stores the pending coins in the slot of the step just completed (new index minus
                // one). Math.Min keeps the index inside the list when it is shorter than the
                // history; for example, after the second recorded step, slot 1 gets the total.
                m_LCoinsGain[Math.Min(m_LCoinsGain.Count - 1, Mathf.Max(0, m_CurrentIndex - 1))] = m_CrtCoinsGain;
                m_LCoinsGain.Add(0);
                m_CrtCoinsGain = 0;

                // Moves are counted only while the level is in the Started state.
                if (levelController.state == LevelController.State.Started)
                    levelController.moveCounter++;
            }
        }

        public void AddCoinsGain(int _Coins)
        {
            m_CrtCoinsGain += _Coins;
        }

        //Retours en arriere
        public void Undo()
        {
            // The coins removed are the ones stored for the step being undone, which is read at
            // the new, lower index.
            if (m_LLElt.Count > 1 && m_CurrentIndex > 0)//status de l'element courant reverti au status precedent
            {
                m_CurrentIndex--;
                levelController.moveCounter--;
                SetInst(m_LLElt[m_CurrentIndex]);

                levelController.wallet.RemoveCoins(m_LCoinsGain[m_CurrentIndex]);
            }
        }

        //Avances rapides
        public void Redo()
        {
            if (m_CurrentIndex < m_LLElt.Count - 1)
            {
                // The coins are given back before the cursor moves, mirroring Undo, which reads
                // the same slot after moving back.
                levelController.wallet.AddCoins(m_LCoinsGain[m_CurrentIndex], false);
                m_CurrentIndex++;
                levelController.moveCounter++;
                SetInst(m_LLElt[m_CurrentIndex]);
            }
        }

        public void SetInst(List<ElementBase> _elt) // fonction qui set le "signe" d'un element (position par exemple) l'index de ce dernier (suivant du precedent)
        {
            // Rebuilds the graph from m_LLElt[m_CurrentIndex], not from the argument. Each element
            // is cloned, so later changes to the live graph leave the stored snapshot unchanged.
            levelController.elementGraphManager.Reset();

            for (int i = 0; i < m_LLElt[m_CurrentIndex].Count; i++)
            {
                ElementBase lElt = m_LLElt[m_CurrentIndex][i].Clone();
                // Each restored element is stamped with the current time.
                lElt.m_TimeStamp = Time.time;
                LevelController.instance.elementGraphManager.AddElt(lElt, 0, null, true, true);
            }

            List<ElementPoint> lLpnt = levelController.elementGraphManager.GetLPoint();

            for (int e = 0; e < lLpnt.Count; e++)
            {
                // Point skins are refreshed after all elements are re-added, so each point shows
                // the state it has in the restored graph.
                if (lLpnt[e] != null) ((SkinPntBase)lLpnt[e].m_SkinBase).RefreshState();
            }
        }

        public void LoadHistory(List<List<ElementBase>> _histo) // chargement dat l'historique
        {
            if (_histo != null)
            {
                if (m_LLElt != null)
                {
                    m_LLElt.Clear();
                    m_LLElt = null;
                }
                // The given list is used as it is, not copied. The cursor and the coin records are
                // left unchanged.
                m_LLElt = _histo;//l'historique seras l'historique chargé
            }
        }

        //retourner l'historique
        public List<List<ElementBase>> GetHistoryCopy()
        {
            List<List<ElementBase>> lLLelt = new List<List<ElementBase>>();

            for (int i = 0; i < m_LLElt.Count; i++)
            {
                List<ElementBase> lCurrentLelt = new List<ElementBase>();
                for (int j = 0; j < m_LLElt[i].Count; j++)
                {
                    // Every element is cloned, so the returned history is unaffected by later
                    // steps, and changes made to it do not reach this manager.
                    lCurrentLelt.Add(m_LLElt[i][j].Clone());
                }
                lLLelt.Add(lCurrentLelt);
            }

            return lLLelt;
        }



        /// <summary>
        /// Clears and releases both lists and unregisters the buttons; any later call that reads
        /// the history or the coin list will fail on the null fields.
        /// </summary>
        public void Kill()
        {
            if (m_LLElt != null)
            {
                m_LLElt.Clear();
                m_LLElt = null;
            }
            if (m_LCoinsGain != null)
            {
                m_LCoinsGain.Clear();
                m_LCoinsGain = null;
            }

            if (m_BtUndo != null) { ButtonManager.Instance.RemoveButton(m_BtUndo); }
            if (m_BtRedo != null) { ButtonManager.Instance.RemoveButton(m_BtRedo); }

        }
    }

}
