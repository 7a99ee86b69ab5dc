/*
 * A List-backed stack whose top sits at index 0, so indexing and enumeration run from top to
 * bottom.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brabevik.FunFlows.Utils;

/// <summary>
/// 以列表形式存储的栈，栈顶位于索引0处
/// </summary>
/// <typeparam name="T"></typeparam>
public class ListedStack<T> : List<T> {

    public ListedStack() {
    }

    public ListedStack(IEnumerable<T> collection) : base(collection) {
    }

    public void Push(T value) {
        base.Insert(0, value);
    }

    /// <summary>
    /// Pop and Peek throw ArgumentOutOfRangeException from ElementAt when the stack is empty.
    /// </summary>
    public T Pop() {
        var top = this.ElementAt(0);
        RemoveAt(0);
        return top;
    }

    public T Peek() => this.ElementAt(0);

    public bool Contains(Func<T, bool> predicate) => this.Any(predicate);
}
