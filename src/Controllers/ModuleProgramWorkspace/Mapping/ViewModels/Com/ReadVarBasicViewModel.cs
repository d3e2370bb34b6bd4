/*
 * Keeps an editable copy of four settings of a read-variable communication block, apart from the
 * block itself. The constructor copies the block's values in, and each setter raises change
 * notifications keyed by the block parameters' property names. Model change events copy block
 * values back into the view model. Saving writes the copies to the block, and cleaning reloads
 * them from it.
 */
using System.ComponentModel;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com
{
	public class ReadVarBasicViewModel : FbComViewModelBase
	{
		#region Fields

		private FBComObjTypeParameterEnums objType;
		private int firstObj;
		private int quantity;
		private int indexData;
		#endregion

		#region Constructors
		/// <summary>
		/// With a null block, the four fields keep their defaults: zero, and the enum's default
		/// value.
		/// </summary>
		public ReadVarBasicViewModel(ReadVarBasic readVarBasic) : base(readVarBasic)
		{
			if (readVarBasic != null)
			{
				objType = ReadVarBasic.ObjType.Value;
				firstObj = ReadVarBasic.FirstObj.Value;
				quantity = ReadVarBasic.Quantity.Value;
				indexData = ReadVarBasic.IndexData.Value;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The as cast yields null when the associated block is not a ReadVarBasic, so every member
		/// that dereferences this property would then throw.
		/// </summary>
		private ReadVarBasic ReadVarBasic { get { return AssociatedFunctionBlock as ReadVarBasic; } }

		public FBComObjTypeParameterEnums ObjType
		{
			get { return objType; }
			set
			{
				objType = value;
				OnPropertyChanged(ReadVarBasic.ObjType.ValuePropertyName);

				// Changing the type also notifies Quantity and IndexData, so anything bound to
				// those two re-reads them.
				OnPropertyChanged(ReadVarBasic.Quantity.ValuePropertyName);
				OnPropertyChanged(ReadVarBasic.IndexData.ValuePropertyName);
			}
		}

		public int FirstObj
		{
			get { return firstObj; }
			set
			{
				firstObj = value;
				OnPropertyChanged(ReadVarBasic.FirstObj.ValuePropertyName);
			}
		}

		public int Quantity
		{
			get { return quantity; }
			set
			{
				quantity = value;
				OnPropertyChanged(ReadVarBasic.Quantity.ValuePropertyName);

				// IndexData is notified too, so bindings depending on both values refresh
				// together.
				OnPropertyChanged(ReadVarBasic.IndexData.ValuePropertyName);
			}
		}

		public int IndexData
		{
			get { return indexData; }
			set
			{
				indexData = value;
				OnPropertyChanged(ReadVarBasic.IndexData.ValuePropertyName);
			}
		}
		#endregion

		#region Overridden Methods

		public override Entities.PLCObjects.FunctionBlocks.IFunctionBlock VirtualizeCurrentFunctionBlock()
		{
			// The virtual copy carries the unsaved edited values and leaves the real block
			// untouched.
			var functionBlock = base.VirtualizeCurrentFunctionBlock() as ReadVarBasic;

			functionBlock.ObjType.Value = ObjType;
			functionBlock.FirstObj.Value = FirstObj;
			functionBlock.Quantity.Value = Quantity;
			functionBlock.IndexData.Value = IndexData;

			return functionBlock;
		}

		protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// A null event is ignored entirely, and the base handler is not called.
			if (e == null) return;

			if (e.PropertyName == ReadVarBasic.ObjType.ValuePropertyName)
				ObjType = ReadVarBasic.ObjType.Value;
			else if (e.PropertyName == ReadVarBasic.FirstObj.ValuePropertyName)
				FirstObj = ReadVarBasic.FirstObj.Value;
			else if (e.PropertyName == ReadVarBasic.Quantity.ValuePropertyName)
				Quantity = ReadVarBasic.Quantity.Value;
			else if (e.PropertyName == ReadVarBasic.IndexData.ValuePropertyName)
				IndexData = ReadVarBasic.IndexData.Value;

			// The base handler runs after the matching field is refreshed, including for property
			// names none of the branches matched.
			base.OnModelPropertyChanged(sender, e);
		}

		public override void SaveCurrentViewModel()
		{
			// When the view model is invalid, nothing is written and the block keeps its old
			// values.
			if (IsValid)
			{
				// Usage is cleared while the old values are still on the block. It is recorded
				// again only after the new values and the base save are applied.
				ReadVarBasic.CleanMemoryObjectsUsage();

				ReadVarBasic.ObjType.Value = objType;
				ReadVarBasic.FirstObj.Value = firstObj;
				ReadVarBasic.Quantity.Value = quantity;
				ReadVarBasic.IndexData.Value = indexData;

				base.SaveCurrentViewModel();

				ReadVarBasic.UpdateMemoryObjectsUsage();
			}
		}

		public override void CleanCurrentViewModel()
		{
			// Setters are used instead of fields, so discarding edits also raises change
			// notifications.
			ObjType = ReadVarBasic.ObjType.Value;
			FirstObj = ReadVarBasic.FirstObj.Value;
			Quantity = ReadVarBasic.Quantity.Value;
			IndexData = ReadVarBasic.IndexData.Value;

			base.CleanCurrentViewModel();
		}
		#endregion
	}
}
