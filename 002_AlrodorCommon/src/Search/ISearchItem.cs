/*
 * Read-only view of a searchable item: its identity, folder, creator and modifier names with
 * times, keywords, and repository type name.
 */
using System;
using System.Runtime;

namespace Alrodor.Common.Search
{
    public interface ISearchItem
    {
        Guid Id { get; }
        string Name { get; }
        string Description { get; }
        string CreatedByName { get; }
        DateTime CreatedOn { get; }
        Guid FolderId { get; }
        string LastModifiedByName { get; }
        DateTime LastModifiedOn { get; }
        string KeywordList { get; }
        bool SupportsKeywords();
        string RepositoryTypeName { get; }
    }
}
