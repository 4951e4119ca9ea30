/*
 * Saves an object graph through SubSonic's SimpleRepository, deciding for each object whether to
 * insert, update or delete it. HandleObject walks the graph recursively. Each IGuestObject is
 * saved before its properties are visited, and its ID becomes the OwnerID passed to everything
 * beneath it. A SharedControlFactory fans out to its Controls, and an ISharedControlFactoryOutput
 * gives its own Deleted flag to its properties. The non-generic Add/Get/Update/Delete methods
 * close the matching generic method over the runtime type, so callers can work with plain object.
 */
using System;
using System.Collections.Generic;
using SubSonic.Repository;
using System.Reflection;

namespace Esnek.DAL
{
    public static class DBMapper
    {
        public static void HandleObject(object instance)
        {
            HandleObject(instance, null);
        }
        public static void HandleObject(object instance, int? OwnerID)
        {
            HandleObject(instance, OwnerID, false);
        }
        public static void HandleObject(object instance, int? OwnerID, bool deleted)
        {
            if (instance is Esnek.BLL.IGuestObject)
            {
                var obj = (Esnek.BLL.IGuestObject)instance;
                // OwnerID is set before saving, so the stored row carries its parent's ID, or null
                // at the root.
                obj.OwnerID = OwnerID;

                if (deleted)
                {
                    DeleteObject(obj);
                }
                else
                {
                    // ID 0 marks an object not yet stored. A new child with ID 0 is inserted,
                    // while one loaded earlier with ID 7 is updated.
                    if (obj.ID != 0)
                    {
                        UpdateObject(obj);
                    }
                    else
                    {
                        AddObject(obj);
                    }
                }

                // Children are linked to this object's ID, which is read after the save.
                OwnerID = obj.ID;
            }

            // Values that match none of the three kinds, such as strings, numbers or null, end the
            // recursion at this point.
            if (instance != null)
            {
                if (instance is Esnek.BLL.IGuestObject || instance is Esnek.BLL.ISharedControlFactoryOutput)
                {
                    bool DeletedPass = deleted;
                    // DeclaredOnly skips inherited properties, so only members declared on the
                    // concrete type are walked.
                    PropertyInfo[] props = instance.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
                    if (instance is Esnek.BLL.ISharedControlFactoryOutput)
                    {
                        // An output's own Deleted flag replaces the inherited one for its
                        // properties, so a deleted output removes its children even when its
                        // parent is kept.
                        DeletedPass = (instance as Esnek.BLL.ISharedControlFactoryOutput).Deleted;
                    }
                    foreach (PropertyInfo prop in props)
                    {
                        HandleObject(prop.GetValue(instance, null), OwnerID, DeletedPass);
                    }
                }
                else if (instance is Esnek.BLL.SharedControlFactory)
                {
                    Esnek.BLL.SharedControlFactory factory = instance as Esnek.BLL.SharedControlFactory;

                    foreach (Esnek.BLL.ISharedControlFactoryOutput foutput in factory.Controls)
                    {
                        // The deleted flag is not forwarded here, so each output is handled with
                        // deleted set to false at its own level.
                        HandleObject(foutput, OwnerID);
                    }
                }
            }
        }

        public static int AddObject(object instance)
        {
            // Looking the method up by name depends on AddObj being the only public method with
            // that name. MakeGenericMethod throws ArgumentException when the runtime type does not
            // meet AddObj's constraints: a class, IGuestObject, and a parameterless constructor.
            MethodInfo meth = typeof(DBMapper).GetMethod("AddObj");
            meth = meth.MakeGenericMethod(new Type[] { instance.GetType() });
            // Exceptions thrown by the repository reach the caller wrapped in a
            // TargetInvocationException from Invoke.
            return (int)meth.Invoke(null, new object[] { instance });
        }

        public static object GetObject(Type tp, int ID)
        {
            MethodInfo meth = typeof(DBMapper).GetMethod("GetObj");
            meth = meth.MakeGenericMethod(new Type[] { tp });
            return meth.Invoke(null, new object[] { ID });
        }

        public static void UpdateObject(object instance)
        {
            MethodInfo meth = typeof(DBMapper).GetMethod("UpdateObj");
            meth = meth.MakeGenericMethod(new Type[] { instance.GetType() });
            meth.Invoke(null, new object[] { instance });
        }

        public static void DeleteObject(object instance)
        {
            MethodInfo meth = typeof(DBMapper).GetMethod("DeleteObj");
            meth = meth.MakeGenericMethod(new Type[] { instance.GetType() });
            meth.Invoke(null, new object[] { instance });
        }

        public static int AddObj<T>(T item) where T : class, Esnek.BLL.IGuestObject, new()
        {
            // Each call creates a new repository that reads the EsnekDB connection string.
            // RunMigrations lets SubSonic create or alter the table for T as needed.
            SubSonic.Repository.SimpleRepository repo = new SimpleRepository("EsnekDB", SimpleRepositoryOptions.RunMigrations);
            repo.Add(item);

            // HandleObject uses this ID as the OwnerID for child objects.
            return item.ID;
        }

        public static void UpdateObj<T>(T item) where T : class, Esnek.BLL.IGuestObject, new()
        {
            SubSonic.Repository.SimpleRepository repo = new SimpleRepository("EsnekDB", SimpleRepositoryOptions.RunMigrations);
            repo.Update(item);
        }


        public static T GetObj<T>(int ID) where T : class, Esnek.BLL.IGuestObject, new()
        {
            SubSonic.Repository.SimpleRepository repo = new SimpleRepository("EsnekDB", SimpleRepositoryOptions.RunMigrations);
            return repo.Single<T>(ID);
        }

        public static void DeleteObj<T>(T item) where T : class, Esnek.BLL.IGuestObject, new()
        {
            SubSonic.Repository.SimpleRepository repo = new SimpleRepository("EsnekDB", SimpleRepositoryOptions.RunMigrations);
            // Deletion is by key, so only item.ID matters and its other values are ignored.
            repo.Delete<T>(item.ID);
        }

        public static void UpdateManyObj<T>(IEnumerable<T> item) where T : class, Esnek.BLL.IGuestObject, new()
        {
            SubSonic.Repository.SimpleRepository repo = new SimpleRepository("EsnekDB", SimpleRepositoryOptions.RunMigrations);
            repo.UpdateMany(item);
        }
    }
}
