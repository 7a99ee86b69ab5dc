/*
 * Extension methods that manage the runtime state of a flow instance: the pending-step stack, the
 * map of steps blocked on named signals, the stack of child instance ids and loosely typed
 * additional data. A step enters Pendings or Blockings either as its full descriptor or, with
 * caching off, as an id-only entry that is resolved later against the definition's Funs by
 * FunIdentifier. Removing a pending step or sub-calling throws when it is absent, while
 * RemoveBlocking just returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabevik.FunFlows.Definitions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Flows;

public static partial class FlowInstanceExtensions {

    /// <summary>
    /// 设置以下实例的业务代码
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    public static FlowInstance SetCode(this FlowInstance instance, string code) {
        instance.Code = code;
        return instance;
    }

    #region Pendings

    /// <summary>
    /// 实例是否有待执行的操作
    /// </summary>
    /// <param name="instance"></param>
    /// <returns></returns>
    public static bool HasPendings(this FlowInstance instance) => instance.Pendings.Any();

    /// <summary>
    /// With caching off only the identifier is stored, so PeekPending must later find the
    /// descriptor in a definition; the new entry goes to index 0 and is the next one peeked.
    /// </summary>
    public static void PushPending(this FlowInstance instance, FunDescriptor descriptor, bool cacheFunDescriptor) {
        if (cacheFunDescriptor) {
            instance.Pendings.Push(descriptor); // cache FunDescriptor
        }
        else {
            var funRef = new FunIdRef(descriptor.FunIdentifier);
            instance.Pendings.Push(funRef);
        }
    }

    /// <summary>
    /// 添加多个等待中的步骤
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="descriptors"></param>
    public static void PushPendings(this FlowInstance instance, IEnumerable<FunDescriptor> descriptors, bool cacheFunDescriptor) {
        // Each descriptor is pushed to the top in turn, so the input order is reversed: for A, B,
        // C the stack reads C, B, A and C is peeked first.
        if (cacheFunDescriptor) {
            foreach (var desc in descriptors) {
                instance.Pendings.Push(desc); // cache FunDescriptor
            }
        }
        else {

            foreach (var desc in descriptors) {
                var funRef = new FunIdRef(desc.FunIdentifier);
                instance.Pendings.Push(funRef);
            }
        }
    }

    /// <summary>
    /// 查看当前步骤
    /// </summary>
    /// <param name="instance"></param>
    /// <returns></returns>
    public static FunDescriptor PeekPending(this FlowInstance instance, FlowDefinition definition)
        => instance.Pendings.Peek().Match(
            id => definition.Funs.FirstOrDefault(i => i.FunIdentifier == id.FunIdentifier),
            desc => desc
        );

    /// <summary>
    /// 删除指定的activity
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="descriptor"></param>
    public static bool RemovePending(this FlowInstance instance, FunDescriptor descriptor) {
        // Matches by FunIdentifier, so it finds an id-only entry as well as a cached descriptor;
        // if the same id is pending more than once, the match nearest the top is the one taken.
        var pendingInstance=instance.Pendings.Where(p=>p.FunIdentifier==descriptor.FunIdentifier).FirstOrDefault();
        if(pendingInstance!=null){
            return instance.Pendings.Remove(pendingInstance);
        }
        else{
            throw new Exception($"待执行活动中找不到指定的活动（ActivityId={descriptor.FunIdentifier}）");
        }
    }

    #endregion Pendings

    #region SubCallings

    /// <summary>
    /// 当前子调用列表实例是否有待执行的操作
    /// </summary>
    /// <param name="instance"></param>
    /// <returns></returns>
    public static bool HasSubCallings(this FlowInstance instance) => instance.SubCallings.Any();

    /// <summary>
    /// 获得下一个子调用列表实例Id
    /// </summary>
    /// <param name="instance"></param>
    /// <returns></returns>
    public static string PeekSubCalling(this FlowInstance instance) => instance.SubCallings.Peek();

    /// <summary>
    /// 添加子调用列表实例
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="subInstanceId">子控子列表的实例Id</param>
    public static void PushSubCalling(this FlowInstance instance, string subInstanceId) {
        instance.SubCallings.Push(subInstanceId);
    }

    /// <summary>
    /// 删除已结束运行的流程实例
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="subInstanceId"></param>
    /// <returns></returns>
    public static bool RemoveSubCalling(this FlowInstance instance, string subInstanceId) {
        // Compares ids by string value and takes the match nearest the top; a missing id throws
        // instead of returning false.
        var subCallingInstance=instance.SubCallings.Where(c=>c==subInstanceId).FirstOrDefault();
        if(subCallingInstance!=null){
            return instance.SubCallings.Remove(subCallingInstance);
        }
        else{
            throw new Exception($"子调用中找不到指定的Flow（FlowId={subInstanceId}）");
        }
    }

    #endregion SubCallings

    #region Blockings

    /// <summary>
    /// 阻塞等待列表中是否有数据
    /// </summary>
    /// <param name="instance"></param>
    /// <returns></returns>
    public static bool HasBlockings(this FlowInstance instance) => instance.Blockings.Any();

    /// <summary>
    /// 添加一个要阻塞的步骤
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="descriptor"></param>
    /// <param name="signalName"></param>
    public static void BlockFun(this FlowInstance instance, FunDescriptor descriptor, string signalName, bool cacheFunDescriptor)
    {
        // Keyed by FunIdentifier, so blocking the same step again replaces its earlier entry and
        // signal name; with caching off the descriptor is stored as null and IsWaitForSignal looks
        // it up in the definition.
        BlockedItem blockedItem;
        if (cacheFunDescriptor)
        {
            blockedItem = new BlockedItem(signalName, descriptor);
        }
        else
        {
            blockedItem = new BlockedItem(signalName, null);
        }
        instance.Blockings[descriptor.FunIdentifier] = blockedItem;
    }

    /// <summary>
    /// 删除在阻塞列表中的操作
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="blockingActivity"></param>
    public static bool RemoveBlocking(this FlowInstance instance, FunDescriptor blockingActivity) {
        // Returns false without throwing when the step was not blocked.
        return instance.Blockings.Remove(blockingActivity.FunIdentifier);
    }

    /// <summary>
    /// The definition must be the one the instance was created from, because id-only blocked
    /// entries are resolved against it.
    /// </summary>
    public static bool IsWaitForSignal(this FlowInstance instance, string signalName, FlowDefinition definition, out FunDescriptor funDescriptor) {
        if (instance.DefinitionId != definition.Id) {
            throw new Exception($"传入的流程定义id={definition.Id}，与当前实例({instance.DefinitionId})不匹配！");
        }

        var list = instance.Blockings.Where(t => t.Value.SignalName == signalName)
            .ToList();
        // Two or more waiters on one signal are an error whose message lists their ids joined by
        // '|'; no waiter gives a plain false.
        if (list.Count > 1) {
            throw new Exception($"阻塞列表中同时有多个Fun在等待信号({signalName})（Funs={string.Join("|", list.Select(bb => bb.Key))}）");
        }
        else if (list.Count == 0) {
            funDescriptor = null;
            return false;
        }

        var blockedFun = list.Single();

        // Prefers the cached descriptor, falls back to the definition by id, and throws if the
        // definition has no fun with that id.
        funDescriptor = blockedFun.Value.Descriptor ?? definition.Funs.FirstOrDefault(i => i.FunIdentifier == blockedFun.Key) ?? throw new Exception($"流程定义中无id={blockedFun.Key}的Fun！");
        return true;
    }

    #endregion Blockings

    #region AdditionalData

    /// <summary>
    /// 获得指定键对应的临时JToken值
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="instance"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static TValue GetAdditionalData<TValue>(this FlowInstance instance, string key) {
        // A missing key and a stored null both give default(TValue); otherwise Json.NET converts
        // the token, and conversion errors propagate.
        if (instance.AdditionalData.TryGetValue(key, out var jToken))
        {
            if(jToken==null)
                return default;
            return jToken.ToObject<TValue>();
        }
        return default;
    }

    /// <summary>
    /// 获得指定键对应的临时JToken值
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="instance"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static TValue GetAdditionalData<TValue>(this FlowInstance instance, string key, JsonSerializer serializer) {
        // Same as the overload above, except that the given serializer and its settings drive the
        // conversion.
        if (instance.AdditionalData.TryGetValue(key, out var jToken))
        {
            if(jToken==null)
                return default;
            return jToken.ToObject<TValue>(serializer);
        }
        return default;
    }

    /// <summary>
    /// 设置固定键对应的临时JToken值
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="instance"></param>
    /// <param name="key"></param>
    /// <param name="obj"></param>
    public static void SetAdditionalData<TValue>(this FlowInstance instance, string key, JToken obj) {
        // Overwrites any existing value for the key.
        instance.AdditionalData[key] = obj;
    }


    #endregion AdditionalData

    /// <summary>
    /// A null or an empty ParentId both count as having no parent.
    /// </summary>
    public static bool HasParent(this FlowInstance instance) => !string.IsNullOrEmpty(instance.ParentId);

    /// <summary>
    /// Compares ids by string value, so two null ids also count as root.
    /// </summary>
    public static bool IsRoot(this FlowInstance instance) => instance.Id == instance.RootId;
}
