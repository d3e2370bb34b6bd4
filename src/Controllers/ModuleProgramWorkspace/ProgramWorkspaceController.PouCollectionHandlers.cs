using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Contrôleur du composant graphique ProgramWorkspace
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        /// <summary>
        /// Permet de s'abonner aux évènements de modification de la collection des Event Pou.
        /// </summary>
        /// <param name="sender">L'IELProgram qui modifie sa collection</param>
        /// <param name="e">Arguments de l'évènement</param>
        private void OnEventPousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Un evenement "Reset" est déclenché
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Récupération de la liste des IDs de tous les EventPous des pouControllers
                List<Guid> pouIds = _pouControllers.Where(p => p.Pou is EventPou).Select(p => p.Pou.Id).ToList();
                // Parcours de la liste des EventPous, par un ID
                foreach (Guid pouId in pouIds)
                {
                    // Recherche du pouController
                    PouController pouController = _pouControllers.FirstOrDefault(p => p.Pou.Id == pouId);

                    // pouIds was built with ToList before this loop, so removing from
                    // _pouControllers here does not change the sequence being walked. Each ID is
                    // looked up again because only the first controller with that ID is taken.
                    if (pouController != null)
                    {
                        // The controller is unhooked before it leaves the list, so a dropped
                        // controller no longer reacts to its pou's events.
                        pouController.UnsubscribeEvent();

                        // Suppression du pouController
                        _pouControllers.Remove(pouController);
                    }
                }
            }
            else
            {
                // Si l'utilisateur supprime un élément de la liste des EventPous
                if (e.OldItems != null)
                {
                    // A Replace action fills both OldItems and NewItems. Removal runs first, so a
                    // pou swapped for one with the same ID ends with a single fresh controller. A
                    // Move also lists the same item in both, so its controller is dropped and
                    // recreated.
                    foreach (object oldIelment in e.OldItems)
                    {
                        // Items that are not EventPou are skipped without error, so a stray type
                        // in the collection leaves the controllers unchanged.
                        EventPou oldPou = oldIelment as EventPou;

                        if (oldPou != null)
                        {
                            // Recherche du pouController
                            PouController pouController = _pouControllers.FirstOrDefault(p =>
                                                                           p.Pou.Id == oldPou.Id);

                            // Suppression du pouController dans le cas où il existe dans la liste
                            if (pouController != null)
                            {                                
                                // Unhooking before Remove keeps the order used in the Reset
                                // branch.
                                pouController.UnsubscribeEvent();

                                _pouControllers.Remove(pouController);
                            }
                        }
                    }
                }

                // Si l'utilisateur crée un nouvel élément
                if (e.NewItems != null)
                {
                    // Parcours de la liste des nouveaux pous que l'utilisateur a créés
                    foreach (object newItem in e.NewItems)
                    {
                        // Only EventPou items get a controller; anything else in NewItems is
                        // ignored.
                        EventPou pou = newItem as EventPou;

                        if (pou != null)
                        {
                            // Event pous are opened with the IlLadder editor type, the same as
                            // free pous.
                            PouController pouController = PouController.Create(PouType.IlLadder, pou, null, false);

                            // Passage de la vue au pouController
                            pouController.AttachedView = this.AttachedView;

                            // The view is set before the controller enters the list, so the list
                            // never holds a controller without the workspace's current view.
                            _pouControllers.Add(pouController);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Permet de s'abonner aux évènements de modification de la collection des Fonction libre.
        /// </summary>
        /// <param name="sender">L'IELProgram qui modifie sa collection</param>
        /// <param name="e">Arguments de l'évènement</param>
        private void OnFreePousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Un evenement "Reset" est déclenché
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Récupération de la liste des IDs de tous les FreePous des pouControllers
                List<Guid> pouIds = _pouControllers.Where(p => p.Pou is FreePou).Select(p => p.Pou.Id).ToList();
                // Parcours de la liste des FreePous, par un ID
                foreach (Guid pouId in pouIds)
                {
                    // Recherche du pouController
                    PouController pouController = _pouControllers.FirstOrDefault(p => p.Pou.Id == pouId);

                    // A Reset carries no OldItems, so every controller whose pou is a FreePou is
                    // dropped, whatever the collection still holds.
                    if (pouController != null)
                    {
                        pouController.UnsubscribeEvent();

                        // Suppression du pouController
                        _pouControllers.Remove(pouController);
                    }
                }
            }
            else
            {
                // Si l'utilisateur supprime un élément de la liste des Pous
                if (e.OldItems != null)
                {
                    foreach (object oldIelment in e.OldItems)
                    {
                        FreePou oldPou = oldIelment as FreePou;

                        if (oldPou != null)
                        {
                            // Unlike the other handlers, the lookup here goes through
                            // GetPouController and yields an IlLadderController.
                            IlLadderController illadder = GetPouController(oldPou);

                            if (illadder != null)
                            {
                                illadder.UnsubscribeEvent();

                                // The cast back to PouController is needed because Remove works on
                                // the list's element type.
                                _pouControllers.Remove(illadder as PouController);
                            }
                        }
                    }
                }

                // Si l'utilisateur crée un nouvel élément
                if (e.NewItems != null)
                {
                    // Parcours de la liste des nouveaux pous que l'utilisateur a créés
                    foreach (object newItem in e.NewItems)
                    {
                        FreePou pou = newItem as FreePou;

                        if (pou != null)
                        {
                            // Free pous share the IlLadder editor type with event pous.
                            PouController pouController = PouController.Create(PouType.IlLadder, pou, null, false);

                            // Passage de la vue au pouController
                            pouController.AttachedView = this.AttachedView;

                            // As with event pous, the view is attached before the controller is
                            // added.
                            _pouControllers.Add(pouController);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Permet de s'abonner aux évènements de modification de la collection des Fonction Utilisateur.
        /// </summary>
        /// <param name="sender">L'IELProgram qui modifie sa collection</param>
        /// <param name="e">Arguments de l'évènement</param>
        private void OnUserFunctionPousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Un evenement "Reset" est déclenché
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Récupération de la liste des IDs de tous les UserFunctionPous des pouControllers
                List<Guid> pouIds = _pouControllers.Where(p => p.Pou is UserFunctionPou && !(p.Pou is UserFunctionBlockPou)).Select(p => p.Pou.Id).ToList();
                // Parcours de la liste des UserFunctionPous, par un ID
                foreach (Guid pouId in pouIds)
                {
                    // Recherche du pouController
                    PouController pouController = _pouControllers.FirstOrDefault(p => p.Pou.Id == pouId);

                    // UserFunctionBlockPou also matches "is UserFunctionPou", so blocks are
                    // filtered out here. Clearing the function list must leave the block
                    // controllers, which belong to their own collection.
                    if (pouController != null)
                    {
                        pouController.UnsubscribeEvent();

                        // Suppression du pouController
                        _pouControllers.Remove(pouController);
                    }
                }
            }
            else
            {
                // Si l'utilisateur supprime un élément de la liste des UserFunctionPous
                if (e.OldItems != null)
                {
                    foreach (object oldIelment in e.OldItems)
                    {
                        // This cast also accepts a UserFunctionBlockPou, so a block removed
                        // through this collection would lose its controller here.
                        UserFunctionPou oldPou = oldIelment as UserFunctionPou;

                        if (oldPou != null)
                        {
                            // Recherche du pouController
                            PouController pouController = _pouControllers.FirstOrDefault(p =>
                                                                           p.Pou.Id == oldPou.Id);

                            // Suppression du pouController dans le cas où il existe dans la liste
                            if (pouController != null)
                            {              
                                // The controller is unhooked before removal, matching the Reset
                                // branch.
                                pouController.UnsubscribeEvent();

                                _pouControllers.Remove(pouController);
                            }
                        }
                    }
                }

                // Si l'utilisateur crée un nouvel élément
                if (e.NewItems != null)
                {
                    // Parcours de la liste des nouveaux pous que l'utilisateur a créés
                    foreach (object newItem in e.NewItems)
                    {
                        UserFunctionPou pou = newItem as UserFunctionPou;

                        if (pou != null)
                        {
                            // User functions get the UserFunction editor type, not IlLadder.
                            PouController pouController = PouController.Create(PouType.UserFunction, pou, null, false);

                            // Passage de la vue au pouController
                            pouController.AttachedView = this.AttachedView;

                            // The view is passed on before the controller joins the list.
                            _pouControllers.Add(pouController);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Permet de s'abonner aux évènements de modification de la collection des Function Block Utilisateur.
        /// </summary>
        /// <param name="sender">L'IELProgram qui modifie sa collection</param>
        /// <param name="e">Arguments de l'évènement</param>
        private void OnUserFunctionBlockPousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Un evenement "Reset" est déclenché
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Récupération de la liste des IDs de tous les UserFunctionBlockPous des pouControllers
                List<Guid> pouIds = _pouControllers.Where(p => p.Pou is UserFunctionBlockPou).Select(p => p.Pou.Id).ToList();
                // Parcours de la liste des UserFunctionBlockPous, par un ID
                foreach (Guid pouId in pouIds)
                {
                    // Recherche du pouController
                    PouController pouController = _pouControllers.FirstOrDefault(p => p.Pou.Id == pouId);

                    // Every controller whose pou is a UserFunctionBlockPou is dropped. The
                    // user-function Reset excludes this type, so the two handlers never remove
                    // each other's controllers.
                    if (pouController != null)
                    {
                        pouController.UnsubscribeEvent();

                        // Suppression du pouController
                        _pouControllers.Remove(pouController);
                    }
                }
            }
            else
            {
                // Si l'utilisateur supprime un élément de la liste des UserFunctionBlockPous
                if (e.OldItems != null)
                {
                    foreach (object oldIelment in e.OldItems)
                    {
                        // Items of any other type are skipped without error.
                        UserFunctionBlockPou oldPou = oldIelment as UserFunctionBlockPou;

                        if (oldPou != null)
                        {
                            // Recherche du pouController
                            PouController pouController = _pouControllers.FirstOrDefault(p =>
                                                                           p.Pou.Id == oldPou.Id);

                            // Suppression du pouController dans le cas où il existe dans la liste
                            if (pouController != null)
                            {
                                // The controller is unhooked first, so it stops handling events
                                // before it is dropped.
                                pouController.UnsubscribeEvent();

                                _pouControllers.Remove(pouController);
                            }
                        }
                    }
                }

                // Si l'utilisateur crée un nouvel élément
                if (e.NewItems != null)
                {
                    // Parcours de la liste des nouveaux pous que l'utilisateur a créés
                    foreach (object newItem in e.NewItems)
                    {
                        UserFunctionBlockPou pou = newItem as UserFunctionBlockPou;

                        if (pou != null)
                        {
                            // Blocks get the UserFunctionBlock editor type even though they are
                            // also UserFunctionPou instances.
                            PouController pouController = PouController.Create(PouType.UserFunctionBlock, pou, null, false);

                            // Passage de la vue au pouController
                            pouController.AttachedView = this.AttachedView;

                            // The controller enters the list only once its view is set.
                            _pouControllers.Add(pouController);
                        }
                    }
                }
            }
        }
    }
}
