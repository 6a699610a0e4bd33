/*
 * Represents one bookmark level as exactly one of three style forms: a default heading id, a
 * numeric style id or a style name. A private BookmarkLevelType tag, fixed by the constructor,
 * decides which field Style returns. Only the field that matches the tag is meaningful; the other
 * two keep their defaults.
 */
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;

namespace Welvitor.PdfCommon.Net.Interfaces.Creator
{
    public class BookmarkLevel
    {
        public BookmarkLevel(DefaultHeadingsId defaultHeadingsId)
        {
            _type = BookmarkLevelType.Default;
            _defaultHeadingsId = defaultHeadingsId;
        }

        public BookmarkLevel(string styleName)
        {
            _type = BookmarkLevelType.String;
            _styleName = styleName;
        }

        public BookmarkLevel(int styleNumberId)
        {
            _type = BookmarkLevelType.Int;
            _styleNumberId = styleNumberId;
        }

        /// <summary>
        /// Uses the first non-null argument, in the order heading id, number, name. For example,
        /// (null, 3, "Title") gives the Int form and Style returns 3, while three nulls give the
        /// String form with a null name.
        /// </summary>
        public BookmarkLevel(DefaultHeadingsId? defaultHeadingsId, int? styleNumberId, string styleName)
        {
            if (defaultHeadingsId != null)
            {
                _type = BookmarkLevelType.Default;
                _defaultHeadingsId = defaultHeadingsId.Value;
            }
            else
            {
                if (styleNumberId != null)
                {
                    _type = BookmarkLevelType.Int;
                    _styleNumberId = styleNumberId.Value;
                }
                else
                {
                    _type = BookmarkLevelType.String;
                    _styleName = styleName;
                }
            }
        }

        /// <summary>
        /// Returned as object, so heading ids and numbers come back boxed and callers must check
        /// the runtime type.
        /// </summary>
        public object Style
        {
            get
            {
                switch (_type)
                {
                    case BookmarkLevelType.Default:
                        return _defaultHeadingsId;
                    case BookmarkLevelType.Int:
                        return _styleNumberId;
                    default:
                        return _styleName;
                }
            }
        }

        private readonly DefaultHeadingsId _defaultHeadingsId;
        private readonly int _styleNumberId;
        /// <summary>
        /// The empty-string initializer matters only when no constructor assigns the name; the
        /// string constructors store their argument as given, including null.
        /// </summary>
        private readonly string _styleName = string.Empty;
        private readonly BookmarkLevelType _type;
    }
}
