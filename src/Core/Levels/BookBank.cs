/*
 * Keeps the books loaded from one JSON directory and exposes this instance statically between
 * Zenject's Initialize and Dispose calls. Load replaces the whole list, and GetBook finds a book
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Utilities;
using Zenject;

namespace TalreLin.Geometry.Core.Levels
{
    public class BookBank : IInitializable, IDisposable
    {
        public static BookBank Instance { get; private set; }

        public List<Book> Books { get; }

        private BookBank()
        {
            Books = new List<Book>();
        }

        public void Initialize()
        {
            Instance = this;
        }

        public void Dispose()
        {
            Instance = null;
        }

        public void Load(string directoryPath, bool isInternal = true)
        {
            Books.Clear();
            var books = new List<Book>();
            books = FileUtility.LoadJsonDirectory(new Book(), directoryPath, isInternal);

            Books.AddRange(books);
        }

        public Book GetBook(string name)
        {
            // Returns the first book with that exact name, or null when none matches.
            return Books.FirstOrDefault(t => t.name == name);
        }
    }
}
