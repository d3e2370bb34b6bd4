/*
 * Wraps one ladder function block as a node in a graph of blocks, keeping separate lists of child
 * and parent nodes that callers fill through AddChildNode and AddParentNode. Each method links in
 * one direction only, so a caller that wants a two-way link must call both methods, each on the
 * matching node.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    internal class FunctionBlockNode
    {
        #region Fields

        readonly LadderFunctionBlockViewModel _functionblockViewModel;

        readonly List<FunctionBlockNode> _childNodes;
        readonly List<FunctionBlockNode> _parentNodes;

        /// <summary>
        /// Read once from the view model's entity in the constructor and never reassigned
        /// afterwards.
        /// </summary>
        readonly Guid _id;

        #endregion

        #region Properties

        public LadderFunctionBlockViewModel FunctionblockViewModel
        {
            get 
            {
                return _functionblockViewModel;
            }
        }

        public Guid Id 
        {
            get
            {
                return _id;
            }
        }

        public IEnumerable<FunctionBlockNode> ChildNodes
        {
            // Returns the live list as an enumerable, so nodes added later appear to anyone still
            // holding this sequence.
            get { return _childNodes; }
        }

        public IEnumerable<FunctionBlockNode> ParentNodes
        {
            get { return _parentNodes; }
        }

        #endregion

        #region Constructor

        public FunctionBlockNode(LadderFunctionBlockViewModel functionblockViewModel)
        {
            _childNodes = new List<FunctionBlockNode>();
            _parentNodes = new List<FunctionBlockNode>();
            _functionblockViewModel = functionblockViewModel;
            _id = functionblockViewModel.Entity.Id;
        }

        #endregion

        #region Methods

        public void AddChildNode(FunctionBlockNode childNode)
        {
            // No duplicate check is made, so adding the same node twice lists it twice.
            _childNodes.Add(childNode);
        }

        public void AddParentNode(FunctionBlockNode parentNode)
        {
            _parentNodes.Add(parentNode);
        }

        #endregion
    }
}
