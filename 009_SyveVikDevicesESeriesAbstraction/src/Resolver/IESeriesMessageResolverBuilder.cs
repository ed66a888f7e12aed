/*
 * Fluent builder that registers message types under byte codes, either by a shared instance or a
 * parameterless constructor, and then yields the resolver.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;

namespace SyveVik.Devices.ESeries.Abstractions.Resolver
{
  public interface IESeriesMessageResolverBuilder
  {
    IESeriesMessageResolverBuilder Add<TMessage>(byte code, TMessage singleton) where TMessage : ESeriesMessage;

    IESeriesMessageResolverBuilder Add<TMessage>(byte code) where TMessage : ESeriesMessage, new();

    IESeriesMessageResolver Build();
  }
}
