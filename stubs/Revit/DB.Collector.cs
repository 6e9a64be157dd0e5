// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private readonly View view;
        private readonly List<Func<Element, bool>> conditions = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            this.document = document;
        }

        public FilteredElementCollector(Document document, ElementId viewId)
            : this(document)
        {
            view = document.GetElement(viewId) as View;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            return WherePasses(new ElementClassFilter(type));
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            return WherePasses(new ElementCategoryFilter(category));
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            conditions.Add(e => !(e is ElementType));
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            conditions.Add(filter.Passes);
            return this;
        }

        public IList<Element> ToElements()
        {
            return Collect().ToList();
        }

        public ICollection<ElementId> ToElementIds()
        {
            return Collect().Select(e => e.Id).ToList();
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return Collect().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A collector with no filter or condition gives every element of the document in this
        /// stub, unlike Revit, which throws an InvalidOperationException when elements are
        /// extracted from, or iterated over, a collector with no filter applied.
        /// </summary>
        private IEnumerable<Element> Collect()
        {
            // A view collector sees the categorized elements the view shows, not views or types.
            IEnumerable<Element> elements = document.GetAllElements();
            if (view != null)
                elements = elements.Where(e => e.Category != null && !(e is View) && !(e is ElementType) && !e.IsHidden(view));
            return elements.Where(e => conditions.All(passes => passes(e))).ToList();
        }
    }

    public abstract class ElementFilter
    {
        internal ElementFilter()
        {
        }

        internal abstract bool Passes(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;

        public ElementClassFilter(Type type)
        {
            this.type = type;
        }

        internal override bool Passes(Element element)
        {
            return type.IsInstanceOfType(element);
        }
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId categoryId;

        public ElementCategoryFilter(BuiltInCategory category)
            : this(new ElementId(category))
        {
        }

        public ElementCategoryFilter(ElementId categoryId)
        {
            this.categoryId = categoryId;
        }

        internal override bool Passes(Element element)
        {
            return element.Category != null && element.Category.Id == categoryId;
        }
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;

        public LogicalOrFilter(IList<ElementFilter> filters)
        {
            this.filters = filters.ToList();
        }

        internal override bool Passes(Element element)
        {
            return filters.Any(f => f.Passes(element));
        }
    }
}
