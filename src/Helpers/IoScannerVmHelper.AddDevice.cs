/*
 * Copies a dynamically loaded device description into an I/O scanner device view model, filling
 * its init-request list and its channel list. Each section is optional and is only read when the
 * device has that property. A section may hold one element or a list, so both shapes are gathered
 * into one list before conversion. Text fields are parsed into enums and booleans, and each new
 * entry is numbered from the current list count.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static partial class IoScannerVmHelper
    {
        /// <summary>
        /// Entries are appended to lists the view model may already hold, so calling this twice for
        /// the same device adds duplicates.
        /// </summary>
        internal static void AddIoScannerDevice(IoScannerDeviceViewModel deviceVM, dynamic device)
        {
            if (ReflectionHelper.IsPropertyExist(device, "InitRequests"))
            {
                var initRequests = new List<dynamic>();
                // When the section holds a single element it arrives as one object rather than a
                // list, so it is wrapped to share the loop below.
                if (device.InitRequests.InitRequest is List<dynamic>)
                {
                    foreach (var initRequest in device.InitRequests.InitRequest)
                    {
                        initRequests.Add(initRequest);
                    }
                }
                else
                {
                    initRequests.Add(device.InitRequests.InitRequest);
                }
                foreach (var item in initRequests)
                {
                    // The id is the count before this add; with two existing requests, new items
                    // get ids 2, then 3.
                    var initRequest = new IoScannerInitRequestViewModel { RequestId = deviceVM.InitRequestsAssistantViewModel.InitRequests.Count };
                    // Enum.Parse is case-sensitive here and throws if the text names no member,
                    // which stops the remaining items from loading.
                    initRequest.AccessType = (IoScannerInitRequestAccessType)Enum.Parse(typeof(IoScannerInitRequestAccessType), item.AccessType);
                    initRequest.Offset = item.Offset;
                    initRequest.Length = item.Length;
                    initRequest.InitializationValue = item.InitializationValue;
                    initRequest.Comment = item.Comment;
                    // When the flag is absent, the view model keeps its own default.
                    if (ReflectionHelper.IsPropertyExist(item, "CanEditInitRequest"))
                    {
                        // bool.Parse accepts only "true" or "false" in any case and throws
                        // FormatException otherwise.
                        initRequest.CanEditInitRequest = bool.Parse(item.CanEditInitRequest);
                    }
                    deviceVM.InitRequestsAssistantViewModel.InitRequests.Add(initRequest);
                }
            }
            if (ReflectionHelper.IsPropertyExist(device, "Channels"))
            {
                var channels = new List<dynamic>();
                // A single channel is wrapped the same way as a single init request.
                if (device.Channels.Channel is List<dynamic>)
                {
                    foreach (var channel in device.Channels.Channel)
                    {
                        channels.Add(channel);
                    }
                }
                else
                {
                    channels.Add(device.Channels.Channel);
                }
                foreach (var item in channels)
                {
                    var channel = new IoScannerChannelAdvancedAssistantViewModel();
                    channel.Name = item.Name;
                    channel.AccessType = (IoScannerChannelAccessType)Enum.Parse(typeof(IoScannerChannelAccessType), item.AccessType);
                    channel.Trigger = (IoScannerChannelTrigger)Enum.Parse(typeof(IoScannerChannelTrigger), item.Trigger);
                    channel.CyclingTime = item.CyclingTime;
                    channel.MemoryBit = item.MemoryBit;
                    channel.Comment = item.Comment;
                    channel.ReadOffset = item.ReadOffset;
                    channel.ReadLength = item.ReadLength;
                    channel.WriteOffset = item.WriteOffset;
                    channel.WriteLength = item.WriteLength;
                    if (ReflectionHelper.IsPropertyExist(item, "CanEditChannel"))
                    {
                        channel.CanEditChannel = bool.Parse(item.CanEditChannel);
                    }
                    // The channel's index is the count before adding, so indices stay sequential
                    // after any existing channels.
                    deviceVM.ChannelsAssistantViewModel.Channels.Add(new IoScannerChannelViewModel(deviceVM.ChannelsAssistantViewModel.Channels.Count, channel));
                }
            }
        }
    }
}
