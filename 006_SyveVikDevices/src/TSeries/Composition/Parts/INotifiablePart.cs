/*
 * Exposes imported export factories, each making a TSource with TMetadata, plus an event
 * announcing their discovery.
 */
using System;
using System.Composition;
using System.Collections.Generic;

namespace SyveVik.Devices.TSeries.Composition.Parts {
    public interface INotifiablePart<TSource, TMetadata> {
        event EventHandler ImportsDiscovered;
        IEnumerable<ExportFactory<TSource, TMetadata>> Imports { get; }
    }
}
