/*
 * Gives the collection its list operations by forwarding each one to a private
 * List<DirectoryConf>. Order, duplicates, index range checks and exceptions therefore behave as in
 * List<T>.
 */
using System.Collections;
using System.Collections.Generic;

namespace JalriTix.Windows.Forms.Project
{
  public partial class DirectoryConfColl
  {
    public DirectoryConfColl()
    {
      // The backing list is created only here, and every member below dereferences it.
      myBackingStore = new List<DirectoryConf>();
    }

    public void Add(DirectoryConf item) => myBackingStore.Add(item);

    public void Clear() => myBackingStore.Clear();

    /// <summary>
    /// Contains, IndexOf and Remove match items with Equals, which is reference equality unless
    /// DirectoryConf overrides it.
    /// </summary>
    public bool Contains(DirectoryConf item) => myBackingStore.Contains(item);

    public void CopyTo(DirectoryConf[] array, int arrayIndex) => myBackingStore.CopyTo(array, arrayIndex);

    public bool Remove(DirectoryConf item) => myBackingStore.Remove(item);

    public int IndexOf(DirectoryConf item) => myBackingStore.IndexOf(item);

    public void Insert(int index, DirectoryConf item) => myBackingStore.Insert(index, item);

    public void RemoveAt(int index) => myBackingStore.RemoveAt(index);

    public IEnumerator<DirectoryConf> GetEnumerator() => myBackingStore.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => myBackingStore.GetEnumerator();
  }
}
