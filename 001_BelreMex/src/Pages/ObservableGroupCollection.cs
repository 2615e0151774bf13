/*
 * Wraps one group from a LINQ grouping as an observable collection of that group's elements, so a
 * grouped list view can bind to it. It also exposes the group key as a string, the key's first
 * character, and an optional extra string given at construction.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace BelreMex.Pages
{
    // カスタムリストビューに対応したデータリストクラスです。
    //======================================================
    // S：グループ内のKeyとなるオブジェクト
    // T：グループ内のデータとなるオブジェクト
    //======================================================
    public class ObservableGroupCollection<S, T> : ObservableCollection<T>
    {
        private readonly string _key;
        private readonly string _shortKey;
        /// <summary>
        /// Stays null when the single-argument constructor is used.
        /// </summary>
        private readonly string _exParam;

        public ObservableGroupCollection(IGrouping<S, T> group)
            : base(group)
        {
            _key = group.Key.ToString();
            // Takes the first character as the short key, so an empty key string makes Substring
            // throw here.
            _shortKey = _key.Substring(0, 1);
        }

        public ObservableGroupCollection(IGrouping<S, T> group, string exParam)
            : base(group)
        {
            _key = group.Key.ToString();
            // Same first-character rule as the other constructor; an empty key throws.
            _shortKey = _key.Substring(0, 1);
            _exParam = exParam;
        }

        public string Key
        {
            get { return _key; }
        }

        public string ShortKey
        {
            get { return _shortKey; }
        }

        public string ExParam
        {
            get { return _exParam; }
        }
    }
}
