/*
 * Configures the link table between book titles and authors during a migration's table creation: a
 * two-column primary key and two foreign keys with different delete rules. Since the column type
 * is only known as a type parameter, the helpers build the column-selector lambdas from property
 * names at run time.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

#nullable disable

namespace zaldeTia.Migrations
{
    /// <inheritdoc />
    public partial class LibraryCoreDemo : Migration
    {
        private sealed class BookAuthorSteps
        {
            public static readonly BookAuthorSteps Instance = new BookAuthorSteps();

            internal void BuildBookAuthorTable<TColumns>(CreateTableBuilder<TColumns> table)
            {
                // The key expression is x => new Tuple(x.BookTitleId, x.AuthorId), so the key
                // columns follow the order of the names passed in.
                table.PrimaryKey("PK_lib_book_author", Key<TColumns>("BookTitleId", "AuthorId"));
                // With Restrict on delete, an author still linked to a book here cannot be
                // deleted.
                table.ForeignKey(
                    "FK_lib_book_author_lib_author_AuthorId",
                    Column<TColumns>("AuthorId"),
                    "lib_author",
                    "AuthorId",
                    null,
                    ReferentialAction.NoAction,
                    ReferentialAction.Restrict);
                // Cascade on delete means removing a book title also removes its author links.
                table.ForeignKey(
                    "FK_lib_book_author_lib_book_title_BookTitleId",
                    Column<TColumns>("BookTitleId"),
                    "lib_book_title",
                    "BookTitleId",
                    null,
                    ReferentialAction.NoAction,
                    ReferentialAction.Cascade);
            }

            private static Expression<Func<TColumns, object>> Column<TColumns>(string columnName)
            {
                var x = Expression.Parameter(typeof(TColumns), "x");
                // Produces x => x.columnName. Expression.Property throws if TColumns has no such
                // property.
                return Expression.Lambda<Func<TColumns, object>>(Expression.Property(x, columnName), x);
            }

            private static Expression<Func<TColumns, object>> Key<TColumns>(string firstColumn, string secondColumn)
            {
                var x = Expression.Parameter(typeof(TColumns), "x");
                var first = Expression.Property(x, firstColumn);
                var second = Expression.Property(x, secondColumn);
                // The Tuple type takes its arguments from the two property types, so the
                // constructor found matches both members exactly.
                var constructor = typeof(Tuple<,>)
                    .MakeGenericType(first.Type, second.Type)
                    .GetConstructor(new[] { first.Type, second.Type });
                return Expression.Lambda<Func<TColumns, object>>(Expression.New(constructor, first, second), x);
            }
        }
    }
}
