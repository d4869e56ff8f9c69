/*
 * Gathers plates under one transaction id; only AddPlate grows the list.
 */
using System.Collections.ObjectModel;

namespace Lorlemex.Signature.Core.DataModel
{
    public class UncommitedState
    {
        private readonly List<Plate> _plates;

        public UncommitedState(Guid transactionId)
        {
            TransactionId = transactionId;
            _plates = new List<Plate>();
        }

        public Guid TransactionId { get; }

        /// <summary>
        /// Each read wraps the live list, so plates added later show through an earlier view.
        /// </summary>
        public ReadOnlyCollection<Plate> Plates => new(_plates);

        public void AddPlate(Plate plate)
        {
            _plates.Add(plate);
        }
    }
}
