using AtFormula.Interactions;
using FirstFloor.ModernUI.Presentation;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace AtFormula
{
    /// <summary>
    /// Base class of all data model object types
    /// </summary>
    public class AtFormulaBase : NotifyPropertyChanged, IDisposable
    {
        protected CompositeDisposable CompositeDisposable { get; } = new CompositeDisposable();

        /// <summary>
        /// Public Dispose of Dispose pattern
        /// https://docs.microsoft.com/en-us/dotnet/api/system.idisposable#system-idisposable-dispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;

        /// <summary>
        /// Protected Dispose of Dispose pattern
        /// https://docs.microsoft.com/en-us/dotnet/api/system.idisposable#system-idisposable-dispose
        /// <remarks>
        /// This code added to correctly implement the disposable pattern.
        /// </remarks>
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }

            if (disposing)
            {
                // Deleted is raised before OnDispose so listeners see the object before it leaves
                // its parent.
                AtFormula._interaction.OnNext(new Deleted(this));
                this.OnDispose();
            }

            // Marked disposed after cleanup; a second call is a no-op.
            this._disposed = true;
        }

        /// <summary>
        /// Routine of Dispose pattern
        /// </summary>
        protected virtual void OnDispose()
        {
            this.CompositeDisposable.Dispose();
        }

        /// <summary>
        /// Filter of as formula subject
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IObservable<T> Interaction<T>()
        {
            // Every subscriber sees all events of type T from all formulas, since the subject is
            // static.
            return AtFormula._interaction.OfType<T>();
        }
    }

    /// <summary>
    /// extension of AT Formula
    /// </summary>
    public static class AtExtensions
    {
        /// <summary>
        /// Move an item of the list to a new index
        /// </summary>
        public static void Move<T>(this System.Collections.Generic.List<T> self, int oldIndex, int newIndex)
            where T : AtFormulaBase
        {
            T item = self[oldIndex];
            self.RemoveAt(oldIndex);
            // newIndex counts positions after removal, e.g. moving index 0 to 2 in [a,b,c] gives
            // [b,c,a].
            self.Insert(newIndex, item);
        }
    }
}
