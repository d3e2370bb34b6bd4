/*
 * Records which ladder elements connect to each input and output of one ladder function block, and
 * decides whether two such blocks sit in parallel. The constructor creates one empty list per
 * input index and per output index, in two pairs of dictionaries. AddParents and AddChildren then
 * fill those lists one index at a time, and the flattening properties read them back.
 * AreInParallal compares only the plain parent and child lists of two hierarchies, matched by
 * element entity id, and never looks at the full lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    internal class FunctionBlockHierarchy
    {
        #region Fields

        readonly LadderFunctionBlockViewModel _functionBlockViewModel;

        /// <summary>
        /// Each of the four maps is keyed by pin index, from 0 to count minus one. The full maps
        /// are filled alongside the plain ones, but only the plain ones feed HasParent, HasChild
        /// and the parallel test.
        /// </summary>
        readonly Dictionary<int, List<LadderElementViewModel>> _fullChildren;
        readonly Dictionary<int, List<LadderElementViewModel>> _fullParents;
        readonly Dictionary<int, List<LadderElementViewModel>> _children;
        readonly Dictionary<int, List<LadderElementViewModel>> _parents;
        readonly Guid _id;

        #endregion

        #region Properties

        public LadderFunctionBlockViewModel FunctionBlockViewModel
        {
            get
            {
                return _functionBlockViewModel;
            }
        }

        public IEnumerable<LadderElementViewModel> FullParents
        {
            get
            {
                return _fullParents.SelectMany(p => p.Value); 
            }
        }

        public IEnumerable<LadderElementViewModel> FullChildren
        {
            get
            {
                return _fullChildren.SelectMany(c => c.Value);
            }
        }

        public IEnumerable<LadderElementViewModel> AllParents
        {
            get
            {
                return _parents.SelectMany(p => p.Value);
            }
        }

        public IEnumerable<LadderElementViewModel> AllChildren
        {
            get
            {
                return _children.SelectMany(c => c.Value);
            }
        }

        public bool HasParent
        {
            get
            {
                // True only when at least one element on any input is itself a function block;
                // other element kinds connected to the inputs do not count.
                return _parents.SelectMany(p => p.Value).OfType<LadderFunctionBlockViewModel>().Any();
            }
        }

        public bool HasChild
        {
            get
            {
                // Same rule on the output side: only function block elements among the children
                // make this true.
                return _children.SelectMany(p => p.Value).OfType<LadderFunctionBlockViewModel>().Any();
            }
        }

        public Guid Id
        {
            get
            {
                return _functionBlockViewModel.Entity.Id; 
            }
        }

        #endregion

        #region Constructor

        public FunctionBlockHierarchy(LadderFunctionBlockViewModel functionblockViewModel)
        {
            _functionBlockViewModel = functionblockViewModel;

            _fullChildren = new Dictionary<int, List<LadderElementViewModel>>();
            _fullParents = new Dictionary<int, List<LadderElementViewModel>>();
            _parents = new Dictionary<int, List<LadderElementViewModel>>();
            _children = new Dictionary<int, List<LadderElementViewModel>>();

            _id = functionblockViewModel.Entity.Id;
            
            // Pre-creating a list for every pin lets AddParents and AddChildren index directly.
            // For example, a block with 2 inputs and 1 output gets parent keys 0 and 1 and child
            // key 0, and any other index throws KeyNotFoundException.
            for (var index = 0; index < _functionBlockViewModel.Inputs.Count; index++)
            {
                _fullParents.Add(index, new List<LadderElementViewModel>());
                _parents.Add(index, new List<LadderElementViewModel>());
            }
            
            for (var index = 0; index < _functionBlockViewModel.Outputs.Count; index++)
            {
                _fullChildren.Add(index, new List<LadderElementViewModel>());
                _children.Add(index, new List<LadderElementViewModel>());
            }
        }

        #endregion

        #region Methods

        public void AddChildren(int outputIndex, IEnumerable<LadderElementViewModel> fullChildren, IEnumerable<LadderElementViewModel> children)
        {
            // Distinct removes duplicates only within this call's sequences, so an element already
            // stored under the same index by an earlier call can be added again.
            _fullChildren[outputIndex].AddRange(fullChildren.Distinct());
            _children[outputIndex].AddRange(children.Distinct());
        }

        public void AddParents(int inputIndex, IEnumerable<LadderElementViewModel> fullParents, IEnumerable<LadderElementViewModel> parents)
        {
            _fullParents[inputIndex].AddRange(fullParents.Distinct());
            _parents[inputIndex].AddRange(parents.Distinct());
        }

        public bool AreInParallal(FunctionBlockHierarchy functionBlockHierarchy)
        {
            // A null hierarchy, or one for the same block matched by entity id, is never reported
            // as parallel to this one.
            if (functionBlockHierarchy == null)
                return false;

            if (_id == functionBlockHierarchy.Id)
                return false;

            return
                AreInputInParallal(functionBlockHierarchy) || AreOutputInParallal(functionBlockHierarchy);
        }

        bool AreInputInParallal(FunctionBlockHierarchy functionBlockHierarchy)
        {
            // Two blocks are parallel on the input side when a parent of one and a parent of the
            // other share an entity id, whichever inputs they hang on. Elements with no EntityId
            // are skipped, and every pair is compared.
            return AllParents.Any(p => p.EntityId != null && functionBlockHierarchy.AllParents.Any(pa => pa.EntityId != null && pa.EntityId.Id == p.EntityId.Id));
        }

        bool AreOutputInParallal(FunctionBlockHierarchy functionBlockHierarchy)
        {
            // Same pairwise test on the output side: the blocks are parallel when they share any
            // child entity id.
            return AllChildren.Any(c => c.EntityId != null && functionBlockHierarchy.AllChildren.Any(ch => ch.EntityId != null && ch.EntityId.Id == c.EntityId.Id));
        }

        #endregion
    }
}
