/*
 * Keeps a linked list in use order, most recent first, and a dictionary from each key to its node,
 * so lookup, move and eviction need no search.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds at most capacity entries. Add and Get make an entry the most recently used; an Add past
/// capacity removes the least recently used entry, calling onBeforeRemove for it.
/// </summary>
public class LRUCache<TKey, TValue>
{
    private int mCapacity;
    private Action<TValue> mOnBeforeRemove;
    private LinkedList<KeyValuePair<TKey, TValue>> mOrder = new LinkedList<KeyValuePair<TKey, TValue>>();
    private Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> mNodes = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();

    public LRUCache(int capacity, Action<TValue> onBeforeRemove)
    {
        mCapacity = capacity;
        mOnBeforeRemove = onBeforeRemove;
    }

    public bool ContainsKey(TKey key)
    {
        return mNodes.ContainsKey(key);
    }

    public TValue Get(TKey key)
    {
        // A missing key throws KeyNotFoundException from the dictionary, so call ContainsKey
        // first.
        LinkedListNode<KeyValuePair<TKey, TValue>> node = mNodes[key];
        mOrder.Remove(node);
        mOrder.AddFirst(node);
        return node.Value.Value;
    }

    public void Add(TKey key, TValue value)
    {
        LinkedListNode<KeyValuePair<TKey, TValue>> node;
        // Re-adding a key replaces its entry and makes it most recent, with no eviction and no
        // callback for the old value.
        if (mNodes.TryGetValue(key, out node))
        {
            mOrder.Remove(node);
            mNodes.Remove(key);
        }
        else if (mNodes.Count >= mCapacity)
        {
            // Example: with capacity 2, after Add(A), Add(B) and Get(A), the order is A, B. Add(C)
            // then passes B's value to the callback and evicts B.
            LinkedListNode<KeyValuePair<TKey, TValue>> last = mOrder.Last;
            if (mOnBeforeRemove != null)
                mOnBeforeRemove(last.Value.Value);
            mOrder.RemoveLast();
            mNodes.Remove(last.Value.Key);
        }
        mNodes[key] = mOrder.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
    }

    public void Clear()
    {
        // The callback runs for every entry, most recent first, before both collections are
        // emptied.
        if (mOnBeforeRemove != null)
            foreach (KeyValuePair<TKey, TValue> entry in mOrder)
                mOnBeforeRemove(entry.Value);
        mOrder.Clear();
        mNodes.Clear();
    }
}
