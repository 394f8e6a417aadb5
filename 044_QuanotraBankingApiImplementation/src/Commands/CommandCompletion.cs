/*
 * Turns counts of finished operations into fractional progress for one command, pushed to its
 * observer as CompletionPercentageEvent responses. The caller first sets the total with
 * SetTotalOperations, which also resets the completed count. It then reports finished work through
 * DispatchProgression, and each report sends completed divided by total.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using System;
using System.Threading;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// This simple class is used to fire 'CompletionPercentageEvent' with a refined
    /// sense of the proportion a a specific set of similar operations has already been completed.
    /// </summary>
    internal class CommandCompletion
    {
        /// <summary>
        /// Chunk size the stream extensions use when they are given no positive chunk size.
        /// </summary>
        public readonly int DefaultItemsRange = 100;

        public CommandCompletion(IObserver<IApiResponse> observer, ICommand command, CancellationToken token)
        {
            this.Observer = observer;
            this.Command = command;
            this.Token = token;
            this.TotalOperations = 0;
            this.CompletedOperations = 0;
        }

        public void SetTotalOperations(int value)
        {
            if (value < 0)
            {
                throw new ArgumentException("Total operations cannot be negative");
            }

            this.CompletedOperations = 0;
            this.TotalOperations = value;
        }

        public void DispatchProgression(int value = 1)
        {
            this.CompletedOperations += value;

            // Reports beyond the total are dropped: with a total of 10, reports of 4, 4 and 4 send
            // 0.4 and 0.8, then nothing, because 12 exceeds 10.
            if (this.CompletedOperations > this.TotalOperations)
            {
                return;
            }

            var percentage = (((double)this.CompletedOperations) / ((double)this.TotalOperations));
            this.DispatchProgressionEvent(percentage);
        }
        
        public void DispatchProgressionEvent(double percentage, OperationType operationType = OperationType.Command)
        {
            this.Observer.OnNext(ProgressionEvent(this.Command, percentage, operationType));
        }

        /// <summary>
        /// Static, so a progress response can be built for a command without an instance, using
        /// that command's user config and id.
        /// </summary>
        public static IApiResponse ProgressionEvent(ICommand command, double percentage, OperationType operationType = OperationType.Command)
        {
            return ResponseConstructor.GenerateEvent(command.UserConfig, command.Identification, new CompletionPercentageEvent(percentage, operationType), false);
        }

        private readonly IObserver<IApiResponse> Observer;
        private readonly ICommand Command;
        private readonly CancellationToken Token;

        private int TotalOperations;
        private int CompletedOperations;
    }
}
