/*
 * Keeps lookup tables, for one project's software configuration, that map the addresses shown in
 * user functions, user function blocks and user-defined function block instances to the addresses
 * they stand for, and returns merged copies of them. The constructor fills the tables from the
 * three configuration collections, then subscribes to their CollectionChanged events, and each
 * tracked item gets its PropertyChanged handler attached. Every change is handled by removing an
 * item's entries and building them again. For that reason the Add methods throw when an entry
 * already exists and the Remove methods throw when it is missing. CleanService or Dispose detaches
 * the handlers and empties the tables.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;   
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

    /// <summary>
    /// This class will control the add of User Functions, User Defined Function Block, User Function Block and their user objects.
    /// </summary>
    public class UserFunctionObjectsRelation : IUserFunctionObjectsRelation, IDisposable
    {
        /// <summary>
        /// Source of the three observable collections that are read when the tables are filled,
        /// cleaned and when events are subscribed or detached.
        /// </summary>
        private readonly ProjectDescriptor _projectDescriptor;
        private readonly PlcObjects _plcObjects;

        // Mapping Pous with there user objects
        private readonly Dictionary<Guid, KeyValuePair<UserFunctionPou, UserFunctionPouRelation>> _userFunctionPouRelations;

        // Mapping User Function Blocks with there user objects
        private readonly Dictionary<Guid, KeyValuePair<UserFunctionBlockPou, UserFunctionPouRelation>> _userFunctionBlockPouRelations;

        //  Mapping the User Defined Function Block with there user Objects
        // PouId => UserDefinedFunctionBlock => ( "UDFBInput.VariableName" => Placeholder e.g : "%IX4.0" )
        private readonly Dictionary<Guid, Dictionary<UserDefineFunctionBlock, UserFunctionPouRelation>> _userFunctionBlockRelations;

        /// <summary>
        /// The caller gets a fully filled and subscribed object, because the constructor runs
        /// InitializeService itself.
        /// </summary>
        public UserFunctionObjectsRelation(ProjectDescriptor projectDescriptor, PlcObjects plcObjects)
        {
            this._projectDescriptor = projectDescriptor;
            this._plcObjects = plcObjects;
            // The three tables must exist before InitializeService runs, because the Add methods
            // read and write them right away.
            this._userFunctionPouRelations = new Dictionary<Guid, KeyValuePair<UserFunctionPou, UserFunctionPouRelation>>();
            this._userFunctionBlockPouRelations = new Dictionary<Guid, KeyValuePair<UserFunctionBlockPou, UserFunctionPouRelation>>();
            this._userFunctionBlockRelations = new Dictionary<Guid, Dictionary<UserDefineFunctionBlock, UserFunctionPouRelation>>();
            this.InitializeService();
        }

        #region Collection change handlers
        /// <summary>
        /// CollectionChanged event-handler of the SoftwareConfiguration.UserDefineFunctionBlocks list
        /// </summary>
        private void OnUserDefineFunctionBlocksCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no OldItems, so the entries to drop are found in this object's own
            // table, not in the event arguments.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Both levels are copied with ToList because RemoveUserFunctionBlockRelations
                // removes inner entries and can drop the outer key. Enumerating the live
                // dictionaries while that happens would throw InvalidOperationException.
                foreach (var item in this._userFunctionBlockRelations.Values.ToList())
                {
                    foreach (var functionBlock in item.Keys.ToList())
                    {
                        this.RemoveUserFunctionBlockRelations(functionBlock);
                    }
                }
            }
            else
            {
                // Old items are removed before new ones are added. For a Replace or Move that
                // names the same block in both lists, adding first would hit the duplicate check
                // and throw.
                if (e.OldItems != null)
                {
                    // Unsubscribes from observerable properties/collections when items are removed
                    foreach (UserDefineFunctionBlock functionBlock in e.OldItems)
                    {
                        // Blocks whose Index is -1 pass through here without effect, because the
                        // Remove method ignores them.
                        this.RemoveUserFunctionBlockRelations(functionBlock);
                    }
                }

                if (e.NewItems != null)
                {
                    // Subscribe to observable properties/collections when items are added
                    foreach (UserDefineFunctionBlock functionBlock in e.NewItems)
                    {
                        this.AddUserFunctionBlockRelations(functionBlock);
                    }
                }
            }
        }

        /// <summary>
        /// CollectionChanged event-handler of the SoftwareConfiguration.UserFunctionBlockPous list
        /// </summary>
        private void OnUserFunctionBlockPousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On Reset the pou objects come from the Key of each stored pair. That pair keeps the
            // object so its PropertyChanged handler can still be detached.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // The copy lets RemoveUserFunctionBlockPouRelations delete from the dictionary
                // while this loop runs.
                foreach (var item in this._userFunctionBlockPouRelations.Values.ToList())
                {
                    this.RemoveUserFunctionBlockPouRelations(item.Key);
                }
            }
            else
            {
                // Removal comes first for the same reason as in the block handler: a re-added pou
                // would otherwise fail the duplicate check.
                if (e.OldItems != null)
                {
                    // Unsubscribes from observerable properties/collections when items are removed
                    foreach (UserFunctionBlockPou functionBlockPou in e.OldItems)
                    {
                        this.RemoveUserFunctionBlockPouRelations(functionBlockPou);
                    }
                }

                if (e.NewItems != null)
                {
                    // Subscribe to observable properties/collections when items are added
                    foreach (UserFunctionBlockPou userFunctionBlockPou in e.NewItems)
                    {
                        this.AddUserFunctionBlockPouRelations(userFunctionBlockPou);
                    }
                }
            }
        }

        /// <summary>
        /// CollectionChanged event-handler of the SoftwareConfiguration.UserFunctionPous list
        /// </summary>
        private void OnUserFunctionPousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Works like the block pou handler, but on the user function table.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var item in this._userFunctionPouRelations.Values.ToList())
                {
                    this.RemoveUserFunctionPouRelations(item.Key);
                }
            }
            else
            {
                if (e.OldItems != null)
                {
                    // Unsubscribes from observerable properties/collections when items are removed
                    foreach (UserFunctionPou userFunctionPou in e.OldItems)
                    {
                        this.RemoveUserFunctionPouRelations(userFunctionPou);
                    }
                }

                if (e.NewItems != null)
                {
                    // Subscribe to observable properties/collections when items are added
                    foreach (UserFunctionPou pou in e.NewItems)
                    {
                        this.AddUserFunctionPouRelations(pou);
                    }
                }
            }
        }
        #endregion

        #region Properties change handlers
        /// <summary>
        /// PropertyChanged event-handler of UserDefineFunctionBlock class
        /// </summary>
        private void OnUserFunctionBlockPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Senders of any other type are ignored.
            UserDefineFunctionBlock userDefineFunctionBlock = sender as UserDefineFunctionBlock;
            if (userDefineFunctionBlock != null)
            {
                // Only these two property names cause a rebuild; every other change leaves the
                // entries as they were.
                if (e.PropertyName == "Address" || e.PropertyName == "UserFunctionBlockObjects")
                {
                    // Remove must run before Add. Add throws if the block is still in the table,
                    // and the pair also detaches and reattaches the handler, so it stays attached
                    // once.
                    this.RemoveUserFunctionBlockRelations(userDefineFunctionBlock);
                    this.AddUserFunctionBlockRelations(userDefineFunctionBlock);
                }
            }
        }

        /// <summary>
        /// PropertyChanged event-handler of UserFunctionBlockPou class
        /// </summary>
        private void OnUserFunctionBlockPouPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Senders of any other type are ignored.
            UserFunctionBlockPou userFunctionBlockPou = sender as UserFunctionBlockPou;
            if (userFunctionBlockPou != null)
            {
                // A change to Name or UserFunctionBlockObjects rebuilds the whole entry set of
                // this pou under its Id.
                if (e.PropertyName == "Name" || e.PropertyName == "UserFunctionBlockObjects")
                {
                    this.RemoveUserFunctionBlockPouRelations(userFunctionBlockPou);
                    this.AddUserFunctionBlockPouRelations(userFunctionBlockPou);
                }
            }
        }

        /// <summary>
        /// PropertyChanged event-handler of UserFunctionPous class 
        /// </summary>
        private void OnUserFunctionPouPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Senders of any other type are ignored.
            UserFunctionPou userFunctionPou = sender as UserFunctionPou;
            if (userFunctionPou != null)
            {
                // This is the only property whose change rebuilds the user function table entries.
                if (e.PropertyName == "UserFunctionObjects")
                {
                    this.RemoveUserFunctionPouRelations(userFunctionPou);
                    this.AddUserFunctionPouRelations(userFunctionPou);
                }
            }
        }
        #endregion

        #region Implementation of IUserFunctionObjectsRelation
        /// <summary>
        /// Init the relations between the user defined objects addresses and there placeholders  
        /// </summary>
        public void InitializeService()
        {
            // Fills the tables in a set order: user function pous, then user function block pous,
            // then block instances. A second call without CleanService first throws, because each
            // pou Id is already present.
            foreach (var pou in this._projectDescriptor.SoftwareConfiguration.UserFunctionPous)
            {
                this.AddUserFunctionPouRelations(pou);
            }

            foreach (var pou in this._projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous)
            {
                this.AddUserFunctionBlockPouRelations(pou);
            }

            foreach (var functionBlock in this._projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks)
            {
                this.AddUserFunctionBlockRelations(functionBlock);
            }

            // Collection events are subscribed only after the tables reflect the current contents,
            // so every later add or remove event finds a matching table state.
            this.SubscribeCollectionEvent();
        }

        /// <summary>
        /// Clean up the object
        /// </summary>
        public void CleanService()
        {
            // Collection events are detached first, so changes to the collections no longer reach
            // this object while it is emptied.
            this.UnsubscribeCollectionEvent();

            // Each Remove throws for an item that has no entry, for example on a second call while
            // the collections still hold items. Dispose checks Any for this reason before calling
            // here.
            foreach (var pou in this._projectDescriptor.SoftwareConfiguration.UserFunctionPous)
            {
                this.RemoveUserFunctionPouRelations(pou);
            }

            foreach (var pou in this._projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous)
            {
                this.RemoveUserFunctionBlockPouRelations(pou);
            }

            foreach (var functionBlock in this._projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks)
            {
                this.RemoveUserFunctionBlockRelations(functionBlock);
            }

            // Clear drops any entry that the loops above did not reach.
            this._userFunctionPouRelations.Clear();
            this._userFunctionBlockPouRelations.Clear();
            this._userFunctionBlockRelations.Clear();
        }

        /// <summary>
        /// Get the user object relations of the current pou (no Udfb objects)
        /// </summary>
        public UserFunctionPouRelation GetCurrentPouRelations(Guid currentPouId, bool forCompilation)
        {
            // A new relation is built on every call, so callers can change the result without
            // touching the stored tables.
            var userFunctionPouRelation = new UserFunctionPouRelation();

            // Entries of a user function block pou are copied first and those of a user function
            // pou after them, both looked up by the same Id.
            if (this._userFunctionBlockPouRelations.ContainsKey(currentPouId))
            {
                foreach (string key in this._userFunctionBlockPouRelations[currentPouId].Value.Keys)
                {
                    userFunctionPouRelation.Add(key, this._userFunctionBlockPouRelations[currentPouId].Value[key]);
                }
            }

            // An Id found in neither table gives an empty result unless forCompilation adds the
            // block instances.
            if (this._userFunctionPouRelations.ContainsKey(currentPouId))
            {
                foreach (var key in this._userFunctionPouRelations[currentPouId].Value.Keys)
                {
                    userFunctionPouRelation.Add(key, this._userFunctionPouRelations[currentPouId].Value[key]);
                }
            }     

            //This part is used to generate the annexe files, for compilation
            if (forCompilation)
            {
                //Add the relations of every Udfb instance to the relations table
                foreach (var functionBlockRelations in this._userFunctionBlockRelations.Select(r => r.Value))
                {
                    //Flatten the relations of the instances
                    foreach (var item in functionBlockRelations.SelectMany(v => v.Value))
                    {
                        // For compilation, the entries of every block instance under every pou Id
                        // are added, not only those whose pou matches currentPouId.
                        userFunctionPouRelation.Add(item.Key, item.Value);
                    }
                }
            }

            return userFunctionPouRelation;
        }

        /// <summary>
        /// Get all the Udfb Relations
        /// </summary>
        public UserFunctionPouRelation GetAllUserFunctionBlockPouRelations()
        {
            // Reads _userFunctionBlockRelations, the block instance table, and flattens every
            // instance under every pou Id into one relation.
            var userFunctionPouRelation = new UserFunctionPouRelation();
            
            // Each outer entry groups the instances that share one UserDefineFunctionPouId.
            foreach (var pou in this._userFunctionBlockRelations)
            {
                foreach (var functionBlock in pou.Value)
                {
                    foreach (string keys in functionBlock.Value.Keys)
                    {
                        userFunctionPouRelation.Add(keys, functionBlock.Value[keys]);
                    }
                }
            }

            return userFunctionPouRelation;
        }
        #endregion

        #region Pous // Udfbs internal operations
        /// <summary>
        /// Add a User Function Pou
        /// </summary>
        private void AddUserFunctionPouRelations(UserFunctionPou userFunctionPou)
        {
            // A pou already present means an Add without a matching Remove. The exception stops
            // the handler from being attached twice.
            if (this._userFunctionPouRelations.ContainsKey(userFunctionPou.Id))
            {
                throw new InvalidOperationException();
            }
            
            // The pou object is stored beside its table so that a Reset can still reach it and
            // detach its handler.
            this._userFunctionPouRelations.Add(userFunctionPou.Id, new KeyValuePair<UserFunctionPou, UserFunctionPouRelation>(userFunctionPou, new UserFunctionPouRelation()));
            
            foreach (var userFunctionObject in userFunctionPou.UserFunctionObjects)
            {
                // Key is the address as displayed in the pou and value is the real Address.
                this._userFunctionPouRelations[userFunctionPou.Id].Value.Add(
                    userFunctionObject.DisplayedAddress,
                    userFunctionObject.Address);
            }

            // The handler is attached only after the entries exist, so a property change always
            // finds an entry to remove.
            this.SubscribeUserFunctionPou(userFunctionPou);
        }

        /// <summary>
        /// Remove a Udf pou
        /// </summary>
        private void RemoveUserFunctionPouRelations(UserFunctionPou userFunctionPou)
        {
            // Removing a pou that was never added throws instead of passing silently.
            if (!this._userFunctionPouRelations.ContainsKey(userFunctionPou.Id))
            {
                throw new InvalidOperationException();
            }

            this._userFunctionPouRelations.Remove(userFunctionPou.Id);

            // Detaching here, paired with the attach in Add, keeps at most one handler on each
            // pou.
            this.UnsubscribeUserFunctionPou(userFunctionPou);
        }

        /// <summary>
        /// Subscribe the property changed event
        /// </summary>
        private void SubscribeUserFunctionPou(UserFunctionPou userFunctionPou)
        {
            // Each += adds another handler, so this must be called only through
            // AddUserFunctionPouRelations after its duplicate check.
            userFunctionPou.PropertyChanged += this.OnUserFunctionPouPropertyChanged;
        }

        /// <summary>
        /// Unsubscribe the property changed event
        /// </summary>
        private void UnsubscribeUserFunctionPou(UserFunctionPou userFunctionPou)
        {
            userFunctionPou.PropertyChanged -= this.OnUserFunctionPouPropertyChanged;
        }

        /// <summary>
        /// Add a Udf Block Pou
        /// </summary>
        private void AddUserFunctionBlockPouRelations(UserFunctionBlockPou userFunctionBlockPou)
        {
            // Same duplicate rule as for user function pous, applied to the block pou table.
            if (this._userFunctionBlockPouRelations.ContainsKey(userFunctionBlockPou.Id))
            {
                throw new InvalidOperationException();
            }

            this._userFunctionBlockPouRelations.Add(userFunctionBlockPou.Id, new KeyValuePair<UserFunctionBlockPou, UserFunctionPouRelation>(userFunctionBlockPou, new UserFunctionPouRelation()));

            //Object
            foreach (var userFunctionObject in userFunctionBlockPou.UserFunctionObjects)
            {
                // Object entries map DisplayedAddress to Address, as for user function pous.
                var userFunctionBlockPouRelation = this._userFunctionBlockPouRelations[userFunctionBlockPou.Id];

                userFunctionBlockPouRelation.Value.Add(
                    userFunctionObject.DisplayedAddress,
                    userFunctionObject.Address);
            }

            //Inputs
            foreach (var item in userFunctionBlockPou.Inputs.OrderByDescending(i => i.Name.Length))
            {
                // Inputs are added longest name first. For inputs named "In" and "Input1",
                // "%Input1" is added before "%In".
                var userFunctionBlockPouRelation = this._userFunctionBlockPouRelations[userFunctionBlockPou.Id];
                // The key is the input name with "%" in front. An input "Start" whose MainIoName
                // is "%I0.0" gives the pair "%Start" → "%I0.0".
                userFunctionBlockPouRelation.Value.Add("%" + item.Name, item.MainIoName);
            }

            //Outputs
            foreach (var item in userFunctionBlockPou.Outputs.OrderByDescending(o => o.Name.Length))
            {
                // Outputs follow the same longest-first order and key form as the inputs.
                var userFunctionBlockPouRelation = this._userFunctionBlockPouRelations[userFunctionBlockPou.Id];
                userFunctionBlockPouRelation.Value.Add("%" + item.Name, item.MainIoName);
            }

            //Template
            foreach (var item in userFunctionBlockPou.TemplateFunctionBlocks)
            {
                // Each template function block maps its TemplateAddress to its Address.
                this._userFunctionBlockPouRelations[userFunctionBlockPou.Id].Value.Add(item.TemplateAddress, item.Address);
            }

            // Attached last, as for user function pous.
            this.SubscribeUserFunctionBlockPou(userFunctionBlockPou);
        }

        /// <summary>
        /// Remove a Udf Block Pou
        /// </summary>
        private void RemoveUserFunctionBlockPouRelations(UserFunctionBlockPou userFunctionBlockPou)
        {
            // Removing a block pou that was never added throws.
            if (!this._userFunctionBlockPouRelations.ContainsKey(userFunctionBlockPou.Id))
            {
                throw new InvalidOperationException();
            }

            this._userFunctionBlockPouRelations.Remove(userFunctionBlockPou.Id);

            this.UnsubscribeUserFunctionBlockPou(userFunctionBlockPou);
        }

        /// <summary>
        /// Subscribe a Udf Block Pou
        /// </summary>
        private void SubscribeUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlockPou)
        {
            // Called only from AddUserFunctionBlockPouRelations, so the handler is attached once
            // per add.
            userFunctionBlockPou.PropertyChanged += this.OnUserFunctionBlockPouPropertyChanged;
        }

        /// <summary>
        /// Unsubscribe a Udf Block Pou
        /// </summary>
        private void UnsubscribeUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlockPou)
        {
            userFunctionBlockPou.PropertyChanged -= this.OnUserFunctionBlockPouPropertyChanged;
        }
        #endregion

        #region Udfb internal operations
        /// <summary>
        /// Add a relation for the User Define Function Block
        /// </summary>
        private void AddUserFunctionBlockRelations(UserDefineFunctionBlock userDefineFunctionBlock)
        {
            // A block whose Index is -1 gets no entries and no PropertyChanged handler. The Remove
            // method skips it the same way, so the two stay balanced.
            if (userDefineFunctionBlock.Index != -1)
            {
                // The UserDefinedFunctionBlock must not have been added yet
                if (this._userFunctionBlockRelations.ContainsKey(userDefineFunctionBlock.UserDefineFunctionPouId) 
                    && this._userFunctionBlockRelations[userDefineFunctionBlock.UserDefineFunctionPouId].ContainsKey(userDefineFunctionBlock))
                {
                    // The same instance under the same pou Id means an Add without a matching
                    // Remove.
                    throw new InvalidOperationException();
                }

                // The handler is attached before the entries are written.
                this.SubscribeUserFunctionBlock(userDefineFunctionBlock);

                // The outer entry for a pou Id is created by the first instance that belongs to
                // it.
                if (!this._userFunctionBlockRelations.ContainsKey(userDefineFunctionBlock.UserDefineFunctionPouId))
                {
                    this._userFunctionBlockRelations.Add(userDefineFunctionBlock.UserDefineFunctionPouId, new Dictionary<UserDefineFunctionBlock, UserFunctionPouRelation>());
                }

                this._userFunctionBlockRelations[userDefineFunctionBlock.UserDefineFunctionPouId].Add(userDefineFunctionBlock, new UserFunctionPouRelation());
                
                foreach (var userFunctionObject in userDefineFunctionBlock.UserFunctionObjects)
                {
                    // The key joins the block Address with DisplayedAddress minus its first
                    // character. Address "%UDFB0" and DisplayedAddress "%MW0" give "%UDFB0.MW0".
                    // An empty DisplayedAddress makes Substring(1) throw
                    // ArgumentOutOfRangeException.
                    this._userFunctionBlockRelations[userDefineFunctionBlock.UserDefineFunctionPouId][userDefineFunctionBlock].Add(
                        string.Format("{0}.{1}", userDefineFunctionBlock.Address, userFunctionObject.DisplayedAddress.Substring(1)),
                        userFunctionObject.Address);
                }

                // Inputs are keyed as Address.Name with no "%" added, and are added longest name
                // first.
                foreach (var item in userDefineFunctionBlock.Inputs.OrderByDescending(i => i.Name.Length))
                {
                    this._userFunctionBlockRelations[userDefineFunctionBlock.UserDefineFunctionPouId][userDefineFunctionBlock].Add(
                    string.Format("{0}.{1}", userDefineFunctionBlock.Address, item.Name),
                    item.MainIoName);
                }

                // Outputs use the same Address.Name form and the same longest-first order.
                foreach (var item in userDefineFunctionBlock.Outputs.OrderByDescending(o => o.Name.Length))
                {
                    this._userFunctionBlockRelations[userDefineFunctionBlock.UserDefineFunctionPouId][userDefineFunctionBlock].Add(
                    string.Format("{0}.{1}", userDefineFunctionBlock.Address, item.Name),
                    item.MainIoName);
                }  
            }
        }

        /// <summary>
        /// Remove the User Define Function Block Relation
        /// </summary>
        private void RemoveUserFunctionBlockRelations(UserDefineFunctionBlock userDefineFunctionBlock)
        {
            // Blocks whose Index is -1 were never added, so nothing is removed for them.
            if (userDefineFunctionBlock.Index != -1)
            {
                // Detaching comes before the checks, so the handler is already gone even if one of
                // the checks below throws.
                this.UnsubscribeUserFunctionBlock(userDefineFunctionBlock);

                if (!this._userFunctionBlockRelations.ContainsKey(userDefineFunctionBlock.UserDefineFunctionPouId))
                {
                    throw new InvalidOperationException();
                }

                if (!this._userFunctionBlockRelations[userDefineFunctionBlock.UserDefineFunctionPouId].ContainsKey(userDefineFunctionBlock))
                {
                    throw new InvalidOperationException();
                }

                // Removing the instance drops all of its entries at once.
                this._userFunctionBlockRelations[userDefineFunctionBlock.UserDefineFunctionPouId].Remove(userDefineFunctionBlock);

                // The outer entry is deleted when its last instance goes, so an Id present in the
                // table always has at least one instance.
                if (!this._userFunctionBlockRelations[userDefineFunctionBlock.UserDefineFunctionPouId].Any())
                {
                    this._userFunctionBlockRelations.Remove(userDefineFunctionBlock.UserDefineFunctionPouId);
                }
            }
        }

        /// <summary>
        /// Subscribe the Udfb object relations
        /// </summary>
        private void SubscribeUserFunctionBlock(UserDefineFunctionBlock userDefineFunctionBlock)
        {
            userDefineFunctionBlock.PropertyChanged += this.OnUserFunctionBlockPropertyChanged;
        }

        /// <summary>
        /// Unsubscribe the Udfb object relations
        /// </summary>
        private void UnsubscribeUserFunctionBlock(UserDefineFunctionBlock userDefineFunctionBlock)
        {
            userDefineFunctionBlock.PropertyChanged -= this.OnUserFunctionBlockPropertyChanged;
        }
        #endregion

        /// <summary>
        /// Unsubscribe collection events notifications
        /// </summary>
        private void UnsubscribeCollectionEvent()
        {
            // Removing a handler that is not attached has no effect, so this can run more than
            // once.
            this._projectDescriptor.SoftwareConfiguration.UserFunctionPous.CollectionChanged -= this.OnUserFunctionPousCollectionChanged;
            this._projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.CollectionChanged -= this.OnUserFunctionBlockPousCollectionChanged;
            this._projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.CollectionChanged -= this.OnUserDefineFunctionBlocksCollectionChanged;
        }

        /// <summary>
        /// Subscribe collection events notifications
        /// </summary>
        private void SubscribeCollectionEvent()
        {
            // Called only from InitializeService; a second call would attach every handler again.
            this._projectDescriptor.SoftwareConfiguration.UserFunctionPous.CollectionChanged += this.OnUserFunctionPousCollectionChanged;
            this._projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.CollectionChanged += this.OnUserFunctionBlockPousCollectionChanged;
            this._projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.CollectionChanged += this.OnUserDefineFunctionBlocksCollectionChanged;
        }

        /// <summary>
        /// Dispose detaches the collection events and runs CleanService only while the tables still
        /// hold entries, so a second call or a call after CleanService does nothing more.
        /// </summary>
        public void Dispose()
        {
            // CleanService detaches the same handlers again, which has no effect the second time.
            this.UnsubscribeCollectionEvent();

            if (this._userFunctionPouRelations.Any() || this._userFunctionBlockPouRelations.Any() || this._userFunctionBlockRelations.Any())
            {
                this.CleanService();
            }
        }
    }
}
