/*
 * Immutable event describing a file produced for an order: the constructor tags the base Event
 * with EventType.OrderFile and stores each argument as given, with no checks.
 */
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Base.Utils;

using System;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    internal sealed class OrderFileEvent : Event
    {
        /// <summary>
        /// Each argument maps one-to-one onto a get-only property, so every value is fixed once
        /// construction finishes.
        /// </summary>
        public OrderFileEvent(
            Guid orderId,
            string orderTitle,
            string bankName,
            string accountTitle,
            string accountExportPath,
            IFile file,
            string ext)
            : base(EventType.OrderFile)
        {
            this.OrderId           = orderId;
            this.OrderTitle        = orderTitle;
            this.BankName          = bankName;
            this.AccountTitle      = accountTitle;
            this.AccountExportPath = accountExportPath;
            this.File              = file;
            this.Ext               = ext;
        }


        public Guid OrderId { get; }


        public string OrderTitle { get; }
        
        public string BankName { get; }


        public string AccountTitle { get; }
        public string AccountExportPath { get; }


        /// <summary>
        /// Only the reference is stored; the event neither copies nor opens the file.
        /// </summary>
        public IFile File { get; }


        public string Ext { get; }
    }
}
