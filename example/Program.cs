/*
 * Opens the database named on the command line, or sample.actdb beside the program, logging on as
 * a fixed user and password. It then adds one record of type 'A' with a name and phone, and prints
 * ID, Name and Phone for every record the list walk reaches.
 */
using System;
using System.IO;

// Plays the native caller: opens the sample database, adds a contact, walks to it and reads it back.
static unsafe class Program
{
    static int Main(string[] args)
    {
        string sDatabase = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.actdb");
        // The error buffer is 512 chars on the stack, and that same length is passed to
        // GetLastACTError.
        char* szError = stackalloc char[512];
        int iType, iCount;

        // The fixed statement pins the strings so their pointers stay valid during Open; the
        // exports take them as ushort* UTF-16 units.
        fixed (char* szDatabase = sDatabase, szUser = "chris", szPassword = "secret")
        {
            if (!Module.Open((ushort*)szDatabase, (ushort*)szUser, (ushort*)szPassword))
            {
                // On a failed Open, the error text and its type code are read out, and Main
                // returns 1.
                Module.GetLastACTError((ushort*)szError, 512, &iType);
                Console.WriteLine("Open failed: " + new string(szError));
                return 1;
            }
        }

        fixed (char* szName = "Name", szAda = "Ada Lovelace", szPhone = "Phone", szNumber = "+44 20 7946 0000", szId = "ID")
        {
            Module.AddRecord((sbyte)'A');
            Module.SetStringField((sbyte)'A', (ushort*)szName, (ushort*)szAda);
            Module.SetStringField((sbyte)'A', (ushort*)szPhone, (ushort*)szNumber);
            Module.SaveRecord((sbyte)'A', true);

            Module.GetCount((sbyte)'A', &iCount);
            Console.WriteLine("Contacts: " + iCount);
            // MoveFirst returns false on an empty list, so the body never runs. MoveNext returns
            // false after the last record, which ends the walk.
            for (bool bOn = Module.MoveFirst((sbyte)'A'); bOn; bOn = Module.MoveNext((sbyte)'A'))
            {
                Print(szId);
                Print(szName);
                Print(szPhone);
            }
        }
        return 0;
    }

    static void Print(char* szField)
    {
        // 256 is this buffer's length in chars, given to GetFieldAsString as its limit.
        char* szValue = stackalloc char[256];
        Module.GetFieldAsString((sbyte)'A', (ushort*)szField, (ushort*)szValue, 256);
        Console.WriteLine(new string(szField) + ": " + new string(szValue));
    }
}
