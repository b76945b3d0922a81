/*
 * Holds one level's list of map objects and provides tile lookup, tile placement, collision
 * search, per-tick updating and binary save/load of numbered level files. The constructor
 * subscribes to WTMapDeleteBullet and loads the level, and ClearLinks undoes that subscription.
 * Save and Load call Delete on every object before touching the file and Reset(controller, true)
 * afterwards. This detaches objects from the controller around serialization and links them again
 * once the list is final. Loading goes through a binder that accepts only types from this
 * assembly, primitives, enums, a few system value types and System.Collections.Generic types.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using Base.Controller;
using VisualizationDebug.WalkThrough.Blocks;

namespace VisualizationDebug.WalkThrough
{
    [Serializable]
    class WTMapArray
    {
        TController _controller = null;
        /// <summary>
        /// The list is public, and WTMapModel adds and removes entries directly. Load assigns a new
        /// list instance, so any reference kept to the old list stops reflecting the map.
        /// </summary>
        public List<WTMapObject> mo = new List<WTMapObject>();

        /// <summary>
        /// Load runs here, so if neither the level's file nor the fallback file for level 0 exists,
        /// File.OpenRead throws out of the constructor.
        /// </summary>
        public WTMapArray(TController controller, int level)
        {
            _controller = controller;
            _controller.AddEventHandler("WTMapDeleteBullet", DeleteBulletEH);
            Load(level);
        }

        void DeleteBulletEH(object o, EventArgs args)
        {
            DeleteBullet(o,args as WTMapObjectEventArgs);
        }

        public void ClearLinks()
        {
            _controller.RemoveEventHandler("WTMapDeleteBullet", DeleteBulletEH);
        }

        void DeleteBullet(object sender, WTMapObjectEventArgs e)
        {
            WTMapObject mo = e._obj;
            // Remove still runs when the object is null. With no null entries in the list, it
            // removes nothing.
            if (mo!=null) mo.Delete();
            this.mo.Remove(mo);
        }

        /// <summary>
        /// Builds a 25 by 25 grid of objects 16 units apart, with coordinates 0 to 384 on each
        /// axis. That makes 625 objects: the 96 on the outer ring are walls and the inner 529 are
        /// decorative.
        /// </summary>
        public void initBorder()
        {
            int width = 25;
            int height = 25;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    WTTypeBlocks tb = WTTypeBlocks.Decorative;
                    if (x==0) tb = WTTypeBlocks.Wall;
                    if (y==0) tb = WTTypeBlocks.Wall;
                    if (x==width-1) tb = WTTypeBlocks.Wall;
                    if (y==height-1) tb = WTTypeBlocks.Wall;
                    WTMapObject wto = new WTMapObject();
                    wto.InitBase(_controller, x * 16, y * 16, tb);
                    mo.Add(wto);
                }
            }
        }


        /// <summary>
        /// Returns the first object in list order whose own GetCollision is true, or null.
        /// Decorative objects and objects more than 150 units away are skipped before that call.
        /// Skipping matters because block GetCollision methods can have side effects, such as a
        /// spare being picked up. Example: a ship at (200,200) and an object at (80,80) with no
        /// offset gives dDX = dDY = 120 and a distance of about 169.7, so that object is skipped.
        /// </summary>
        public WTMapObject GetCollision(int X, int Y, int dX, int dY)
        {
            WTMapObject ret = null;
            foreach (WTMapObject m in mo)
            {
                //вариант отсечения несуществующих объектов
                if (m.typeBlock == WTTypeBlocks.Decorative) continue;
                //вариант отсечения далёких объектов
                int dDX = X - (m.mapCoordX + m.offsetX);
                int dDY = Y - (m.mapCoordY + m.offsetY);
                double dDDist= Math.Sqrt(dDX*dDX + dDY*dDY);

                if (dDDist > 150) continue;

                //стандартная проверка текущего объекта
                if (m.GetCollision(X, Y, dX, dY))
                {
                    ret = m;
                    break;
                }
            }
            return ret;
        }


        public WTMapObject SetTile(int X, int Y, WTTypeBlocks typeBlock)
        {
            WTMapObject oldmo = null;

            // The loop does not break, so when several objects share the coordinates, the last one
            // found is the one compared and replaced.
            foreach (WTMapObject m in mo)
            {
                if ((m.mapCoordX == X) && (m.mapCoordY == Y))
                {
                    oldmo = m;
                }
            }
            if (oldmo != null && oldmo.typeBlock == typeBlock)
            {
                // The existing object is returned unchanged. SetBlock in WTMapModel then calls
                // Init on it again with the current editor settings.
                return oldmo;//уже установлен
            }
            else
            {
                if (oldmo != null)
                {
                    oldmo.Delete();
                    mo.Remove(oldmo);
                }
                WTMapObject m;
                switch (typeBlock)
                {
                    case WTTypeBlocks.CheckPoint: m = new WTBlockCheckPoint(); break;
                    case WTTypeBlocks.Enemy: m = new WTBlockTurret(); break;
                    case WTTypeBlocks.Finish: m = new WTBlockFinishPoint(); break;
                    case WTTypeBlocks.Flash: m = new WTBlockFlash(); break;
                    case WTTypeBlocks.Moved: m = new WTBlockMove(); break;
                    case WTTypeBlocks.PushBlock: m = new WTBlockPush(); break;
                    case WTTypeBlocks.Spare: m = new WTBlockSpares(); break;
                    case WTTypeBlocks.Start: m = new WTBlockStartPoint(); break;
                    case WTTypeBlocks.SwitcherWall: m = new WTBlockSwitchable(); break;
                    case WTTypeBlocks.Switcher: m = new WTBlockSwitcher(); break;
                    case WTTypeBlocks.Teleport: m = new WTBlockTeleport(); break;
                    // WTBlock tiles are stored with type Bullet. GetTile therefore skips them, and
                    // the map model handles ship collisions with them as bullet hits. A later
                    // SetTile with WTBlock at the same spot never matches Bullet, so it replaces
                    // the object every time.
                    case WTTypeBlocks.WTBlock: m = new WTBlockWTBlock(); typeBlock = WTTypeBlocks.Bullet; break;

                    default: m = new WTMapObject(); break;
                }
                // The coordinates are passed as given, with no snapping to the 16-unit grid.
                m.InitBase(_controller, X, Y, typeBlock);
                mo.Add(m);
                return m;
            }
        }


        /// <summary>
        /// Returns the first non-bullet object at the exact coordinates, or null. As a result,
        /// bullets and stored WTBlock tiles can't be found or removed through DelTile.
        /// </summary>
        public WTMapObject GetTile(int X, int Y)
        {
            WTMapObject found = null;
            foreach (WTMapObject m in mo)
            {
                if ((m.mapCoordX == X) && (m.mapCoordY == Y))
                {
                    //пули не трогать
                    if (m.typeBlock == WTTypeBlocks.Bullet) continue;
                    //если нашли то запомнить
                    found = m;
                    break;
                }
            }
            return found;
        }

        public void DelTile(int X, int Y)
        {
            WTMapObject mo = GetTile(X,Y);
            if (mo != null)
            {
                mo.Delete();
                }
            // Remove runs even when GetTile found nothing. In that case it removes nothing unless
            // the list holds a null entry.
            this.mo.Remove(mo);
        }


        /// <summary>
        /// Called once per loop tick from WTMapModel.mapOperations. Walls and decorative objects
        /// never get work calls.
        /// </summary>
        public void Work()
        {
            foreach (WTMapObject m in mo)
            {
                //фильтр разных типов блоков
                if (m.typeBlock == WTTypeBlocks.Decorative) continue;
                if (m.typeBlock == WTTypeBlocks.Wall) continue;
                m.work();
                            }
        }

        /// <summary>
        /// File numbers are one higher than the level index and zero-padded to three digits. Level
        /// 0 gives "Resources/map001.wtmap", level 9 gives "map010" and level 99 gives "map100".
        /// The path is relative, so it resolves against the current directory.
        /// </summary>
        public string getFileName(int Level)
        {
            Level++;
            string fn = "Resources/map";
            if (Level< 10) fn += "0";
            if (Level< 100) fn += "0";
            fn += Level.ToString() + ".wtmap";
            return fn;
        }

        public void Save(int Level)
        {
            foreach (WTMapObject m in mo)
            {
                // Objects are deleted before serializing and reset with global = true afterwards.
                // After a save, the map is therefore live again, with collected spares restored.
                m.Delete();
            }

            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (Stream s = new FileStream(getFileName(Level), FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // The resolver is attached only for the duration of the Serialize call.
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                bf.Serialize(s, mo);
                AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            }

            foreach (WTMapObject m in mo)
            {
                m.Reset(_controller, true);
            }
        }

        /// <summary>
        /// The requested name in args is not consulted. Every unresolved assembly gets the assembly
        /// read from VisualizationDebug.exe in the current directory. If that load fails, the
        /// executing assembly is returned and the exception is swallowed.
        /// </summary>
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                AssemblyName n = AssemblyName.GetAssemblyName("VisualizationDebug.exe");
                Assembly a = Assembly.Load(n);
                if (a != null) return a;
            }
            catch
            {
            }
            return Assembly.GetExecutingAssembly();
        }
        
        
        class Binder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Lookup order: the bare type name first, then the name qualified with assemblyName. A
            /// type that is not found, or that fails IsMapType, stops deserialization with a
            /// SerializationException.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Types named in the old namespace without ".Blocks" are moved into the Blocks
                // namespace before lookup, unless the name is a type of its own (WTTypeBlocks).
                if (typeName.IndexOf("Debug.WalkThrough.Blocks") <= 1 && Type.GetType(typeName) == null)
                {
                    // Example: "VisualizationDebug.WalkThrough.WTBlockSpares" becomes
                    // "VisualizationDebug.WalkThrough.Blocks.WTBlockSpares".
                    typeName=typeName.Replace("VisualizationDebug.WalkThrough","VisualizationDebug.WalkThrough.Blocks");
                }
                Type t = Type.GetType(typeName);
                if (t == null) t = Type.GetType(typeName + ", " + assemblyName);
                if (t == null || !IsMapType(t))
                {
                    throw new System.Runtime.Serialization.SerializationException("Unexpected type in map file: " + typeName);
                }
                return t;
            }

            /// <summary>
            /// Checks a type recursively. Arrays are judged by their element type. Closed generics
            /// need every type argument to pass and are then judged by their generic definition.
            /// Example: List&lt;WTMapObject&gt; passes, because WTMapObject is in this assembly and
            /// List`1 is a core-library System.Collections.Generic type. A Dictionary with a
            /// System.Drawing type argument fails.
            /// </summary>
            private static bool IsMapType(Type t)
            {
                if (t.IsArray) return IsMapType(t.GetElementType());
                if (t.IsGenericType && !t.IsGenericTypeDefinition)
                {
                    foreach (Type a in t.GetGenericArguments())
                    {
                        if (!IsMapType(a)) return false;
                    }
                    t = t.GetGenericTypeDefinition();
                }
                if (t.Assembly == typeof(WTMapArray).Assembly) return true;
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan)) return true;
                return t.Assembly == typeof(object).Assembly && t.Namespace == "System.Collections.Generic";
            }
        }
        
        

        public void Load(int level)
        {
            // Current objects are deleted first. If Deserialize throws, mo still holds these
            // deleted objects.
            foreach (WTMapObject m in mo)
            {
                m.Delete();
            }

            string fn = getFileName(level);

            if (File.Exists(fn))
            {
                var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder is set before Deserialize, so every type name in the file goes
                // through BindToType.
                bf.Binder = new Binder();
                using (Stream s = File.OpenRead(fn))
                {
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    try
                    {
                        mo = (List<WTMapObject>)bf.Deserialize(s);
                    }
                    finally
                    {
                        AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    }
                }
            }
            else
            {
                // A missing level file falls back to level index 0, which is "map001.wtmap".
                fn = getFileName(0);
                var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Binder = new Binder();
                using (Stream s = File.OpenRead(fn))
                {
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    try
                    {
                        mo = (List<WTMapObject>)bf.Deserialize(s);
                    }
                    finally
                    {
                        AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    }
                }
            }

            foreach (WTMapObject m in mo)
            {
                // The reset runs on the freshly deserialized objects, linking each one to the
                // current controller.
                m.Reset(_controller, true);
            }
        }


        /// <summary>
        /// Collects every Start object and returns one at random. A new Random is created on each
        /// call. With no Start objects, the result is (0,0), which InitPosition treats as having no
        /// start point.
        /// </summary>
        public System.Drawing.Point GetStartCoordinates()
        {
            List<System.Drawing.Point> startPoints = new List<System.Drawing.Point>();

            foreach (WTMapObject m in mo)
            {
                if (m.typeBlock != WTTypeBlocks.Start) continue;
                startPoints.Add(new System.Drawing.Point(m.mapCoordX, m.mapCoordY));
            }

            System.Drawing.Point pRet = new System.Drawing.Point(0, 0);
            if (startPoints.Count > 0)
            {
                Random random = new Random();
                pRet = startPoints[random.Next(0, startPoints.Count)];
            }

            return pRet;
        }

        public int GetSparesCountAll()
        {
            int val = 0;
            foreach (WTMapObject m in mo)
            {
                // Counts by runtime type, so collected spares, whose type is now Decorative, are
                // still included in the total.
                if (m is WTBlockSpares) val++;
            }
            return val;
        }

        /// <summary>
        /// Counts distinct SecretID values among WTBlockWTBlock objects. Example: three blocks with
        /// IDs 2, 2 and 5 give 2.
        /// </summary>
        public int GetSecretsCountAll()
        {
            List<int> secretIds = new List<int>();

            foreach (WTMapObject m in mo)
            {
                WTBlockWTBlock secret = m as WTBlockWTBlock;
                if (secret == null) continue;
                int desID=secret.SecretID;
                if (secretIds.IndexOf(desID)<0) secretIds.Add(desID);
            }

            return secretIds.Count;
        }
    }
}
