// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(long id)
        {
            Value = id;
        }

        public ElementId(BuiltInCategory categoryId)
        {
            Value = (long)categoryId;
        }

        public long Value { get; }

        public override bool Equals(object obj)
        {
            return obj is ElementId other && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public static bool operator ==(ElementId left, ElementId right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(ElementId left, ElementId right)
        {
            return !(left == right);
        }
    }

    public class Element
    {
        private string name;
        private Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        internal Dictionary<BuiltInParameter, Parameter> Parameters = new Dictionary<BuiltInParameter, Parameter>();

        // Elements that only PIG's type filters name, and that the stand-in never creates.
        internal Element()
        {
        }

        internal Element(Document document, Category category, string name)
        {
            Document = document;
            Category = category;
            this.name = name;
            Id = document.NextId();
            document.AddElement(this);
        }

        public ElementId Id { get; private set; }
        public Document Document { get; }
        public Category Category { get; }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentException("The name must not be empty.", nameof(value));
                if (this is View view && Document.FindView(view.ViewType, value, view) != null)
                    throw new ArgumentException("The name \"" + value + "\" is already in use.", nameof(value));
                name = value;
            }
        }

        public bool IsHidden(View view)
        {
            return view.IsElementHidden(this);
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return Parameters.TryGetValue(parameterId, out Parameter parameter) ? parameter : null;
        }

        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            // Nothing here has geometry; a view's own box is its crop box.
            return (this as View)?.CropBox;
        }

        public Entity GetEntity(Schema schema)
        {
            return entities.TryGetValue(schema.GUID, out Entity entity) ? entity.Copy() : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            entities[entity.Schema.GUID] = entity.Copy();
        }

        public bool DeleteEntity(Schema schema)
        {
            return entities.Remove(schema.GUID);
        }

        internal Element CloneAsNew(string newName)
        {
            var copy = (Element)MemberwiseClone();
            copy.name = newName;
            copy.entities = new Dictionary<Guid, Entity>();
            copy.Parameters = new Dictionary<BuiltInParameter, Parameter>(Parameters);
            copy.Id = Document.NextId();
            Document.AddElement(copy);
            return copy;
        }
    }

    public class ElementType : Element
    {
        internal ElementType(Document document, string name)
            : base(document, null, name)
        {
        }
    }

    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(Document document, string name, ViewFamily viewFamily)
            : base(document, name)
        {
            ViewFamily = viewFamily;
        }

        public ViewFamily ViewFamily { get; }
    }

    public class Family : Element
    {
        internal Family(Document document, string name, Category familyCategory)
            : base(document, null, name)
        {
            FamilyCategory = familyCategory;
            Parameters[BuiltInParameter.FAMILY_IS_INPLACE] = new Parameter(StorageType.Integer, 0);
        }

        public Category FamilyCategory { get; }
    }

    public class FamilyInstance : Element
    {
    }

    public class GenericForm : Element
    {
        public bool IsSolid { get; }
    }

    public class CurveElement : Element
    {
        public Element LineStyle { get; }
    }

    public class GraphicsStyle : Element
    {
        internal GraphicsStyle(Document document, string name, Category graphicsStyleCategory)
            : base(document, null, name)
        {
            GraphicsStyleCategory = graphicsStyleCategory;
        }

        public Category GraphicsStyleCategory { get; }
    }

    public class FilledRegion : Element
    {
    }

    public class Control : Element
    {
    }

    public class Parameter
    {
        private readonly int integerValue;

        internal Parameter(StorageType storageType, int integerValue)
        {
            StorageType = storageType;
            this.integerValue = integerValue;
        }

        public StorageType StorageType { get; }

        public int AsInteger()
        {
            return integerValue;
        }
    }

    public class Category
    {
        internal Category(BuiltInCategory builtInCategory, CategoryType categoryType, Category parent)
        {
            Id = new ElementId(builtInCategory);
            Name = LabelUtils.GetLabelFor(builtInCategory);
            CategoryType = categoryType;
            Parent = parent;
            parent?.SubCategories.Items.Add(this);
        }

        public ElementId Id { get; }
        public string Name { get; }
        public CategoryType CategoryType { get; }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();
        internal Category Parent { get; }

        public bool get_Visible(View view)
        {
            return !view.IsCategoryHidden(Id);
        }

        public static Category GetCategory(Document document, ElementId categoryId)
        {
            return document.Settings.Categories.Find(categoryId);
        }
    }

    public class CategoryNameMap : IEnumerable
    {
        internal readonly List<Category> Items = new List<Category>();

        internal CategoryNameMap()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class Categories : IEnumerable
    {
        private readonly List<Category> items;

        internal Categories(IEnumerable<Category> items)
        {
            this.items = items.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal Category Find(ElementId categoryId)
        {
            return categoryId == null ? null : items.Concat(items.SelectMany(c => c.SubCategories.Items)).FirstOrDefault(c => c.Id == categoryId);
        }
    }

    public class Settings
    {
        internal Settings(Categories categories)
        {
            Categories = categories;
        }

        public Categories Categories { get; }
    }

    public class ElementSet
    {
    }

    public class CategorySet
    {
    }

    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> documents;

        internal DocumentSet(IEnumerable<Document> documents)
        {
            this.documents = documents.ToList();
        }

        public int Size => documents.Count;

        public IEnumerator GetEnumerator()
        {
            return documents.GetEnumerator();
        }
    }

    public static class LabelUtils
    {
        private static readonly Dictionary<BuiltInCategory, string> Labels = new Dictionary<BuiltInCategory, string>
        {
            { BuiltInCategory.OST_GenericModel, "Generic Models" },
            { BuiltInCategory.OST_InvisibleLines, "<Invisible lines>" },
            { BuiltInCategory.OST_CLines, "Reference Planes" },
            { BuiltInCategory.OST_RefLines, "Reference Lines" },
            { BuiltInCategory.OST_StairsRailingBaluster, "Balusters" },
        };

        /// <summary>
        /// Revit returns its own localized label for every category; here only the listed ones are
        /// fixed, and the rest are spelled from the enum name, which can differ from Revit's label.
        /// </summary>
        public static string GetLabelFor(BuiltInCategory builtInCategory)
        {
            if (Labels.TryGetValue(builtInCategory, out string label))
                return label;
            // "OST_FoodServiceEquipment" reads "Food Service Equipment".
            return Regex.Replace(builtInCategory.ToString().Substring(4), "(?<=[a-z])(?=[A-Z])", " ");
        }
    }

    public static class DocumentValidation
    {
        public static bool CanDeleteElement(Document document, ElementId elementId)
        {
            return document.CanDelete(elementId);
        }
    }
}
