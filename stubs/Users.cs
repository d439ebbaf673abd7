// Stand-in for the host platform (not its real code): items, their managers, powers, users and groups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ozeki
{
    public class OzItem { public string ID { get; set; } }
    public class OzEventArgs<T> : EventArgs { public OzEventArgs(T item) { Item = item; } public T Item { get; } }

    public class OzEventArgs<T1, T2> : EventArgs
    {
        public OzEventArgs(T1 item1, T2 item2) { Item1 = item1; Item2 = item2; }
        public T1 Item1 { get; }
        public T2 Item2 { get; }
    }

    /// <summary>
    /// Keeps items by ID; an item added without an ID gets the next number.
    /// </summary>
    public class OzItemManager<T> where T : OzItem
    {
        private int _lastID;
        public List<T> Items { get; } = new List<T>();
        public T this[string id] => Items.FirstOrDefault(x => x.ID == id);

        public virtual T Add(T item)
        {
            item.ID ??= (++_lastID).ToString();
            Items.Add(item);
            return item;
        }

        /// <summary>
        /// Stores the changed item in place of the one with its ID.
        /// </summary>
        public void UpdateItem(T item)
        {
            var index = Items.FindIndex(x => x.ID == item.ID);
            if (index < 0)
                Items.Add(item);
            else
                Items[index] = item;
        }

        /// <summary>
        /// A view of all the items; it has no editing controls, so every view is read-only.
        /// </summary>
        public OzGPC_ItemManagerView<T> Admin(OzAdminType adminType = default) => new OzGPC_ItemManagerView<T>(this, x => true);
    }

    /// <summary>
    /// An item of the connection manager, with the powers it holds.
    /// </summary>
    public class OzC : OzItem { public OzC() { PowerHost = new OzPowerHost(); } public OzPowerHost PowerHost { get; } }

    /// <summary>
    /// A host user. A new user carries a power selector.
    /// </summary>
    public class OzUser : OzC
    {
        public OzUser() { PowerHost.Add(new OzPowerPowerSelector()); }
        public string Name { get; set; }
        public string Domain { get; set; }
        public string FullName { get; set; }
        public string Password { get; set; }
    }

    public class OzPowerHost
    {
        private readonly List<OzPower> _powers = new List<OzPower>();
        public bool HasPower<T>() where T : OzPower => _powers.OfType<T>().Any();
        public T GetPower<T>() where T : OzPower => _powers.OfType<T>().FirstOrDefault();

        public void Add(OzPower power)
        {
            power.Host = this;
            _powers.Add(power);
        }
    }

    public class OzPower { public OzPowerHost Host { get; internal set; } }
    public class OzPowerGroupMemberEditor : OzPower { }
    public class OzPowerPowerSelector : OzPower { public void CreatePower(Type type) => Host.Add((OzPower)Activator.CreateInstance(type)); }

    public class OzConnectionManager : OzItemManager<OzC>
    {
        public static OzConnectionManager Instance { get; } = new OzConnectionManager();
        public event EventHandler<OzEventArgs<OzC>> OnItemAdded;

        public override OzC Add(OzC item)
        {
            base.Add(item);
            OnItemAdded?.Invoke(this, new OzEventArgs<OzC>(item));
            return item;
        }
    }

    public class OzUserGroup
    {
        public string Name { get; set; }
        public List<OzC> Members { get; } = new List<OzC>();
    }

    public class OzUserGroupManager
    {
        public static OzUserGroupManager Instance { get; } = new OzUserGroupManager();
        public List<OzUserGroup> Groups { get; } = new List<OzUserGroup> { new OzUserGroup { Name = "Administrators" }, new OzUserGroup { Name = "Chat" } };
        public OzUserGroup GroupAdministrators => Groups[0];
        public OzUserGroup GroupChat => Groups[1];
        public bool IsGroupMember(string groupName, string id) => Groups.Any(g => g.Name == groupName && g.Members.Any(m => m.ID == id));
        public void AddToGroup(string groupName, OzC item) => Groups.First(g => g.Name == groupName).Members.Add(item);
    }
}
