using Brabevik.FunFlows.Definitions;

namespace Brabevik.FunFlows.Flows;

/// <summary>
/// 在阻塞点的记录项
/// </summary>
public record BlockedItem(string SignalName, FunDescriptor Descriptor);
