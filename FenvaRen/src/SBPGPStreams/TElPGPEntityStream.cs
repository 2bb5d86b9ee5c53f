using System;
using System.Runtime.InteropServices;
using SBPGPUtils;
using SBPGPEntities;
using SBPGPExceptions;
using SBSHA2;
using SBRandom;
using SBUtils;

namespace SBPGPStreams
{


    //	---------------------------------------------------------------------------
    //		TElPGPEntityStream class
    //	---------------------------------------------------------------------------
    [ComVisible(true)]
    public class TElPGPEntityStream : TElPGPStream
    {
        private TElPGPEntity FEntity;
        // Read event handler
        private void OnEntityRead(object Sender, object UserData, ref System.Byte[] Buffer, Int32 MaxSize, ref Int32 Written, ref System.Boolean Last)
        {
            // In async mode the entity pulls its packet bytes through this handler, so every byte
            // the entity consumes passes here and is counted in FProcessedLength.
            Written = ReadFromInput(ref Buffer, MaxSize, ref Last);
            FProcessedLength += Written;
        }
        // Write event handler
        private void OnEntityWrite(object Sender, object UserData, System.Byte[] Buffer, Int32 Index, Int32 Size)
        {
            // Bytes the entity produces are forwarded unchanged to the stream output.
            WriteToOutput(Buffer, Index, Size);
        }
        // Entity finish event handler
        private void OnEntityFinish(Object Sender)
        {
            // The stream finishes when its entity finishes, so the stream's own finalization and
            // finish notification run from the entity's callback.
            NFinalize();
            if (FOnFinish != null)
                FOnFinish(this);
        }
        protected override void Initialize()
        {
            // The counter restarts on every initialization, so it covers only the current run.
            FProcessedLength = 0;
            if (FEntity != null)
            {
                // The handlers are attached before Load because Load starts pulling data through
                // FOnRead at once.
                FEntity.FOnRead = OnEntityRead;
                FEntity.FOnWrite = OnEntityWrite;
                FEntity.FOnFinish = OnEntityFinish;
                // Async mode makes the entity take whatever the read handler returns per call
                // instead of looping until the requested size is filled.
                FEntity.AsyncMode = true;
                SBUtils.__Global.SetLength(ref FBuffer, 0);
                FEntity.Load(null, null);
            }
            else
            {
                // With no entity there is nothing to read, so the stream reports completion at
                // once rather than waiting for data that will never be consumed.
                NFinalize();
                if (FOnFinish != null )
                    FOnFinish(this);
            }
        }

        /// <summary>
        /// Data reaches the entity through the read handler, not through this block callback, so
        /// nothing is done here.
        /// </summary>
        protected override void ProcessBlock(byte[] Buffer, Int32 Index, Int32 Size)
        {
        }
        //	Finalizes stream processing and frees all processing buffers.
        protected override void NFinalize()
        {
        }

        public TElPGPEntityStream() : base()
        {
        }

        // 	Initializes the object and creates the entity for the packet type PktType.
        public TElPGPEntityStream(byte PktType) : base()
        {
            // An unrecognized packet type leaves FEntity null; Initialize then finishes at once,
            // while DataAvailable would fail on the null entity.
            FEntity = SBPGPEntities.__Global.CreateEntity(PktType);
        }

        public override void Destroy()
        {
            // FreeAndNil takes an object reference, so the field goes through a temporary and is
            // written back as null.
            object tempObject = FEntity;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FEntity = (TElPGPEntity)(tempObject);
            base.Destroy();
        }

        // 	Forces the entity to process all additional data that waits in the input.
        //	May be used to synchronously wait for PGP data when there are remained
        //	PGP packets in the input and there are no calls to Read.
        public override void DataAvailable()
        {
            // Requires an entity; a stream built with the parameterless constructor has none.
            FEntity.DataAvailable();
        }

        // 	Specifies the entity handled by the current stream.
        public TElPGPEntity Entity
        {
	        get { return FEntity; }
        }

        public override TElPGPStream.MetaClass GetMetaClass()
        {
            return TElPGPEntityStream.MetaClass.Instance;
        }

        /// <summary>
        /// Describes the stream class so instances can be created from its type; both constructor
        /// forms are exposed.
        /// </summary>
        public class MetaClass : TElPGPStream.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public MetaClass() : base()
            {
            }

            public static MetaClass Instance
            {
	            get { return fInstance; }
            }

            public override Type ActualType
            {
	            get { return typeof(TElPGPEntityStream); }
            }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            public Object @new()
            {
                return new TElPGPEntityStream();
            }
            public Object @new(byte PktType)
            {
                return new TElPGPEntityStream(PktType);
            }
        }
    }
}
