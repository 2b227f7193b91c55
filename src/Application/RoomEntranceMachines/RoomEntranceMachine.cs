/*
 * Defines the inputs for room entrance machines, a UDP searcher that finds one such machine on the
 * LAN, and the service that stores machines. The searcher binds a reply port and broadcasts a
 * 40-byte search packet. It then waits up to three seconds for a 148-byte reply whose type field
 * matches, and turns the sender's address into an http URI. The service adds, updates and deletes
 * machines: it assigns or registers each machine's LAN IP through the scoped IpManager, may create
 * a remote intercom account, and commits to the database. It then notifies the affected indoor and
 * calling machines over local MQTT, calling IpManager.SaveChanges after the database commit.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Application.Iots;
using Application.LocalMqtts;
using Application.RoomStructs;
using Core;
using Domain;
using Domain.Dtos;
using Domain.Models;
using Domain.Views;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using QMapper;

namespace Application.RoomEntranceMachines
{
    /// <summary>
    /// 门口机添加输入
    /// </summary>
    public class RoomEntranceMachineInput
    {
        /// <summary>
        /// 名称
        /// </summary>
        [StringLength(50)]
        [Required]
        public string? Name { get; set; }

        /// <summary>
        /// 局域网对讲ip
        /// </summary>
        [StringTrimFlag]
        [StringLength(50)]
        [RegularExpression(@"^\d+\.\d+\.\d+\.\d+$")]
        public string? LocalIp { get; set; }

        /// <summary>
        /// 所在的房间
        /// </summary>
        [Required(ErrorMessage = "请先选择所在房间")]
        [StringLength(50)]
        public string? RoomStructId { get; set; }

        /// <summary>
        /// 在夜晚的起始时间  0-23
        /// </summary>
        [Range(0, 23)]
        public int NightStartHour { get; set; }

        /// <summary>
        /// 在夜晚的结束时间 0-23
        /// </summary>
        [Range(0, 23)]
        public int NightEndHour { get; set; }

        /// <summary>
        /// 是否需要远程对讲
        /// </summary>
        public bool UseIntercom { get; set; }
    }

    /// <summary>
    /// 门口机批量输入
    /// </summary>
    public class RoomEntranceMachineBatchInput
    {
        /// <summary>
        /// 房间Id
        /// </summary>
        [Required(ErrorMessage = "请先选择所在房间")]
        public string[]? RoomStructIds { get; set; }

        /// <summary>
        /// 每个房间的门口机数量
        /// </summary>
        [Range(1, 10)]
        public int CountPerRoom { get; set; } = 1;

        /// <summary>
        /// 在夜晚的起始时间  0-23
        /// </summary>
        [Range(0, 23)]
        public int NightStartHour { get; set; }

        /// <summary>
        /// 在夜晚的结束时间 0-23
        /// </summary>
        [Range(0, 23)]
        public int NightEndHour { get; set; }

        /// <summary>
        /// 是否需要远程对讲
        /// </summary>
        public bool UseIntercom { get; set; }
    }

    /// <summary>
    /// 门口机详情
    /// </summary>
    public class RoomEntranceMachineInfo : VersionInfo, IIotable
    {
        /// <summary>
        /// 门口机的编号（唯一）
        /// </summary>
        public string? Num { get; set; }
        /// <summary>
        /// 注册码
        /// </summary>
        public string? Code { get; set; }
    }

    /// <summary>
    /// 门口机编辑
    /// </summary>
    public class RoomEntranceMachineEdit
    {
        /// <summary>
        /// 名称
        /// </summary>
        [StringLength(50)]
        [Required]
        public string? Name { get; set; }

        /// <summary>
        /// 局域网对讲ip
        /// </summary>
        [StringLength(50)]
        [Required]
        [StringTrimFlag]
        [RegularExpression(@"^\d+\.\d+\.\d+\.\d+$")]
        public string? LocalIp { get; set; }

        /// <summary>
        /// 在夜晚的起始时间  0-23
        /// </summary>
        [Range(0, 23)]
        public int NightStartHour { get; set; }

        /// <summary>
        /// 在夜晚的结束时间 0-23
        /// </summary>
        [Range(0, 23)]
        public int NightEndHour { get; set; }
        /// <summary>
        /// 是否需要远程对讲
        /// </summary>
        public bool UseIntercom { get; set; }
    }

    /// <summary>
    /// 搜索服务器（门口机）
    /// 这个会扫描所有的UDP网络通道
    /// 因为门口机的IP是静态的，这些网络通道可能都不在同一个网段
    /// </summary>
    public class RoomEntranceMachineSearcher : ApplicationService, ISingletonDependency
    {
        /// <summary>
        /// The search packet is broadcast to this port, while replies come back on the configured
        /// RM_Reply port bound in the constructor.
        /// </summary>
        private const int broadcastPort = 7800;
        /// <summary>
        /// The pending search. The receive loop completes it, and SearchAsync replaces it on every
        /// search.
        /// </summary>
        private ManualTask<Uri?>? manualTask;
        private readonly ILogger<RoomEntranceMachineSearcher> logger;
        /// <summary>
        /// One receive buffer is reused for every datagram; replies are only accepted when exactly
        /// 148 bytes long, which fits.
        /// </summary>
        private readonly Memory<byte> buffer = new byte[1024];
        private readonly Socket socket = new(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        /// <summary>
        /// Send and receive use separate event args, because the receive loop keeps a receive
        /// pending while a search sends.
        /// </summary>
        private readonly SocketAwaitableEventArgs sendEventAwaitable = new();
        private readonly SocketAwaitableEventArgs recvEventAwaitable = new();
        /// <summary>
        /// Serialises SearchAsync calls, since they all share manualTask and sendEventAwaitable.
        /// </summary>
        private readonly AsyncRoot asyncRoot = new();


        /// <summary>
        /// Binding to IPAddress.Any on RM_Reply (7801 by default) receives replies on every
        /// interface.
        /// </summary>
        public RoomEntranceMachineSearcher(ILogger<RoomEntranceMachineSearcher> logger, IOptionsMonitor<ListenOptions> listenOptions)
        {
            this.logger = logger;
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, true);
            // Required for the send to IPAddress.Broadcast in SearchAsync.
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            var endpoint = new IPEndPoint(IPAddress.Any, listenOptions.CurrentValue.Udp.RM_Reply);
            socket.Bind(endpoint);
            // Fire-and-forget: the loop starts here and runs until the searcher is disposed.
            StartRecvAsync();
        }



        /// <summary>
        /// Declared async void so it can be started from the constructor; exceptions are caught
        /// inside the loop, so none escape.
        /// </summary>
        private async void StartRecvAsync()
        {
            while (!this.IsDisposed)
            {
                try
                {
                    var uri = await RecvAsync();
                    if (uri != null && manualTask != null)
                    {
                        manualTask.SetResult(uri);
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged, and the loop continues with the next datagram.
                    this.logger.LogError(ex.Message);
                }
            }
        }


        private async Task<Uri?> RecvAsync()
        {
            recvEventAwaitable.SetBuffer(this.buffer);
            // ReceiveFromAsync needs an endpoint of the IPv4 family and writes the sender's
            // address into it.
            recvEventAwaitable.RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);

            // false means the receive finished synchronously and the Completed event will not
            // fire, so completion is signalled by hand before awaiting.
            if (socket.ReceiveFromAsync(recvEventAwaitable) == false)
            {
                recvEventAwaitable.Complete();
            }

            var transCount = await recvEventAwaitable;
            // Replies of any other length are ignored.
            if (transCount != 148)
            {
                return null;
            }

            // Offset 8 is the third 32-bit field, the same position Type takes in the search
            // packet written below (Id, Size, Type).
            var id = BinaryPrimitives.ReadUInt32LittleEndian(this.buffer.Span[8..]);
            if (id == (uint)PackType.TP_SEARCH_DEVICE)
            {
                if (recvEventAwaitable.RemoteEndPoint is IPEndPoint remote)
                {
                    return new Uri($"http://{remote.Address}");
                }
            }
            return null;
        }

        /// <summary>
        /// 搜索一个门口机地址
        /// 需要使用完成请Dispose
        /// </summary>
        /// <returns></returns>
        public async Task<Uri?> SearchAsync()
        {
            // The lock is held until the result arrives, so a second search waits for the first.
            using var asyncLock = await this.asyncRoot.LockAsync();

            this.manualTask = new ManualTask<Uri?>();
            // SetResultAfter schedules a null result after 3 seconds; a matching reply passed in
            // by the receive loop before then supplies the URI.
            this.manualTask.SetResultAfter(null, TimeSpan.FromSeconds(3d));

            // Disposed at method exit, after the send has completed.
            using var pack = new PackSearch().ToMemoryOwner();
            sendEventAwaitable.SetBuffer(pack.Memory);
            sendEventAwaitable.RemoteEndPoint = new IPEndPoint(IPAddress.Broadcast, broadcastPort);

            // Uses the same synchronous-completion handling as RecvAsync.
            if (socket.SendToAsync(sendEventAwaitable) == false)
            {
                sendEventAwaitable.Complete();
            }
            await sendEventAwaitable;
            // Waits for the reply or the 3 second timeout, not just for the send.
            return await manualTask;
        }


        /// <summary>
        /// Backed by uint, so each of these fields writes 4 bytes.
        /// </summary>
        enum PackType : uint
        {
            TP_SEARCH_DEVICE = 0x9999
        }
        enum StatusCmd : uint
        {
            CMD_GETSTATUS = 0x000,
            CMD_RETSTATUS = 0x001
        }
        enum DeviceType : uint
        {
            TYPE_CENTER = 0,
            TYPE_DOOR = 0x001,
            TYPE_XC = 0x002,
            TYPE_USER = 0x003,
            TYPE_REMOTE = 0x004,
            TYPE_XCDOOR = 0x005,
            TYPE_FDOOR = 0x006,
            TYPE_ZNBOX = 0x007,
            TYPE_NETRF = 0x008,
            TYPE_ALL = 0xFFFFFFFF,
        };

        /// <summary>
        /// The search packet is five 4-byte fields followed by a 20-byte Addition: 5 × 4 + 20 = 40
        /// bytes, matching Size.
        /// </summary>
        class PackSearch
        {
            /// <summary>
            /// A shared counter gives each packet a new Id. Starting from int.MinValue, the first
            /// Id is int.MinValue + 1, which as a uint is 2147483649.
            /// </summary>
            private static int id = int.MinValue;

            public uint Id { get; set; }

            public uint Size { get; set; } = 40;

            public PackType Type { get; set; } = PackType.TP_SEARCH_DEVICE;
            /// <summary>
            /// Left at its default of 0, which is CMD_GETSTATUS.
            /// </summary>
            public StatusCmd Cmd { get; set; }

            public DeviceType DevType { get; set; } = DeviceType.TYPE_FDOOR;

            public byte[] Addition { get; set; } = new byte[20];


            public PackSearch()
            {
                Id = (uint)(Interlocked.Increment(ref id));
            }

            /// <summary>
            /// The field order here is the wire layout; the returned writer owns the buffer and
            /// must be disposed.
            /// </summary>
            public IMemoryOwner<byte> ToMemoryOwner()
            {
                var writer = new PackWriter(this.Size);
                writer.Write(this.Id);
                writer.Write(this.Size);
                writer.Write(this.Type);
                writer.Write(this.Cmd);
                writer.Write(this.DevType);
                writer.Write(this.Addition);
                return writer;
            }
        }

        class PackWriter : Disposable, IMemoryOwner<byte>
        {
            private readonly BufferWriter<byte> writer;

            public Memory<byte> Memory
            {
                // Exposes only the bytes written so far; AsMemory turns the read-only view into
                // the writable Memory that IMemoryOwner requires.
                get => MemoryMarshal.AsMemory(this.writer.GetWrittenMemory());
            }

            public PackWriter(uint size)
            {
                // Sets the initial capacity, which the 40-byte search packet fits.
                this.writer = new BufferWriter<byte>((int)size);
            }

            /// <summary>
            /// Copies the raw bytes of value in the machine's native byte order, while replies are
            /// read little-endian.
            /// </summary>
            public void Write<T>(T value) where T : struct
            {
                var size = Unsafe.SizeOf<T>();
                var span = this.writer.GetSpan(size)[..size];
                // Reinterprets exactly size bytes as one T, so Fill writes a single value.
                var valueSpans = MemoryMarshal.Cast<byte, T>(span);
                valueSpans.Fill(value);
                this.writer.Advance(size);
            }

            public void Write(byte[] array)
            {
                this.writer.Write(array);
            }

            protected override void Dispose(bool disposing)
            {
                this.writer.Dispose();
            }
        }
    }

    /// <summary>
    /// 门口机
    /// </summary>
    public class RoomEntranceMachineService : SqlDbContextService<RoomEntranceMachine>
    {
        private readonly LocalMqttService mqttService;
        /// <summary>
        /// Scoped manager over the shared IP pool; every IP change in this service is followed by
        /// its SaveChanges after the database commit.
        /// </summary>
        private readonly LocalNetworks.IpManager ipManager;
        private readonly IIotApi iotApi;
        private readonly RoomStructService roomStructService;

        /// <summary>
        /// 门口机
        /// </summary>
        /// <param name="db"></param> 
        /// <param name="mqttService"></param>
        public RoomEntranceMachineService(SqlDbContext db, LocalMqttService mqttService, IIotApi iotApi, RoomStructService roomStructService, LocalNetworks.IpManager ipManager) : base(db)
        {
            this.mqttService = mqttService;
            this.iotApi = iotApi;
            this.roomStructService = roomStructService;
            this.ipManager = ipManager;
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="orderBy"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public async Task<Core.Page<RoomEntranceMachineView>> GetPageViewAsync(string orderBy, int pageIndex, int pageSize, Expression<Func<RoomEntranceMachineView, bool>> where)
        {
            // An inner join with RoomStruct, so a machine whose room structure is missing is not
            // listed. where is applied after the projection and is required here.
            return await Db.RoomEntranceMachine
               .Join(Db.RoomStruct, rm => rm.RoomStructId, rs => rs.Id, (rm, rs) => new RoomEntranceMachineView
               {
                   CreateTime = rm.CreateTime,
                   RoomStructId = rm.RoomStructId,
                   StructName = rs.Name,
                   LocalIp = rm.LocalIp,
                   LastModifyTime = rm.LastModifyTime,
                   RM_ID = rm.Id,
                   FullName = rs.FullName,
                   IsOnline = rm.IsOnline,
                   Code = rm.Code,
                   Num = rm.Num,
                   IntercomUserId = rm.IntercomUserId,
                   UseIntercom = rm.UseIntercom,
                   Name = rm.Name,
                   KernelVersion = rm.KernelVersion,
                   SoftwareVersion = rm.SoftwareVersion,
                   NightStartHour = rm.NightStartHour,
                   NightEndHour = rm.NightEndHour
               }).Where(where).ToPageAsync(orderBy, pageIndex, pageSize);
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="inputs"></param>
        public async Task<RoomEntranceMachine[]> AddAsync(params RoomEntranceMachineInput[] inputs)
        {
            var machines = new List<RoomEntranceMachine>();


            foreach (var item in inputs)
            {
                // Each input gets a new Guid16 id.
                var model = item.AsMap().To<RoomEntranceMachine>();
                model.Id = Guid16.NewGuid16().ToString();
                // An empty LocalIp gets the next free address from the pool; a given address is
                // registered as used, so it is not handed out to another device.
                if (model.LocalIp.IsNullOrEmpty())
                {
                    model.LocalIp = ipManager.Allocate();
                }
                else
                {
                    ipManager.AddManual(model.LocalIp!);
                }
                // saveChange is false, so any intercom account data is stored by the single
                // SaveChangesAsync below.
                await this.UseRemoteIntercomAsync(model, false);
                machines.Add(model);
            }

            Db.RoomEntranceMachine.AddRange(machines);
            await Db.SaveChangesAsync();
            // Only reached once the database save has succeeded.
            ipManager.SaveChanges();

            // Pushes happen after the commit, one message per machine. Each goes to the indoor
            // machines in that machine's room and to the calling machines above it.
            foreach (var model in machines)
            {
                var targetIds = await this.GetTargetIdsAsync(model.RoomStructId!);

                var message = new LocalMqttMessage
                {
                    Data = model,
                    Type = LocalMessageType.RM_AddOrUpdate
                };
                await this.mqttService.PushAsync(message, targetIds);
            }

            return machines.ToArray();
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="id"></param>
        /// <param name="edit"></param>
        public async Task<RoomEntranceMachine> UpdateAsync(string id, RoomEntranceMachineEdit edit)
        {
            var model = await Db.RoomEntranceMachine.FindAsync(id);
            if (model == null)
            {
                // A missing id returns null despite the non-nullable return type, so callers must
                // check for it.
                return null!;
            }

            // An empty LocalIp in the edit takes a newly allocated address. A changed one releases
            // the old address and registers the new one, and an unchanged one touches nothing.
            if (edit.LocalIp.IsNullOrEmpty())
            {
                edit.LocalIp = ipManager.Allocate();
            }
            else if (model!.LocalIp != edit.LocalIp)
            {
                this.ipManager.Return(model.LocalIp!);
                this.ipManager.AddManual(edit.LocalIp!);
            }


            // Mapping happens after the IP step, so an allocated address is copied into the model
            // too. RoomStructId is not part of the edit, so the machine stays in its room.
            edit.AsMap().To(model);
            model!.LastModifyTime = DateTime.Now;

            // Only machines without an account yet get one, and only if UseIntercom and the system
            // config allow it.
            if (model.IntercomUserId.IsNullOrEmpty())
            {
                await this.UseRemoteIntercomAsync(model, false);
            }

            await Db.SaveChangesAsync();
            this.ipManager.SaveChanges();


            var targetIds = await GetTargetIdsAsync(model.RoomStructId!);
            var message = new LocalMqttMessage
            {
                Data = model,
                Type = LocalMessageType.RM_AddOrUpdate
            };
            // Unlike AddAsync, the edited machine itself is also a target.
            await this.mqttService.PushAsync(message, targetIds.Append(model.Id!).ToArray());
            return model;
        }

        /// <summary>
        /// 使用远程对讲
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="saveChange"></param>
        /// <returns></returns>
        public async Task UseRemoteIntercomAsync(RoomEntranceMachine machine, bool saveChange)
        {
            // Nothing happens when UseIntercom is off. When it is on, an account is requested only
            // if remote intercom is enabled and an authorization is set in the first SysConfig
            // row.
            if (machine.UseIntercom)
            {
                var config = await this.Db.SysConfig.AsNoTracking().FirstOrDefaultAsync();
                if (config!.UseRemoteIntercom && !config.RemoteIotAuthorization.IsNullOrEmpty())
                {
                    // Each call creates a new account under a fresh Guid16 user id, then copies
                    // its UserId and LoginToken onto the machine.
                    var result = await this.iotApi.CreateAccountAsync(Guid16.NewGuid16().ToString());
                    machine.IntercomUserId = result.Data!.UserId;
                    machine.IntercomLoginToken = result.Data.LoginToken;
                }
            }

            // Callers that batch their writes pass false and save themselves.
            if (saveChange)
            {
                await this.Db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        public async Task<int> DeleteAsync(string id)
        {
            // RemoveAsync yields the removed machine, or null when no such id exists; either way
            // SaveChangesAsync runs.
            var model = await Db.RoomEntranceMachine.RemoveAsync(id);
            var count = await Db.SaveChangesAsync();

            if (model != null)
            {
                // The address goes back to the pool, and the delete is pushed, only when a machine
                // was actually removed.
                this.ipManager.Return(model.LocalIp!);

                var targetIds = await GetTargetIdsAsync(model.RoomStructId!);

                var message = new LocalMqttMessage
                {
                    Data = new DeleteKey(id),
                    Type = LocalMessageType.RM_Delete
                };
                await this.mqttService.PushAsync(message, targetIds);
            }
            // Called whether or not anything was deleted.
            this.ipManager.SaveChanges();
            return count;
        }

        /// <summary>
        /// 获取目标的消息推送Id
        /// </summary>
        /// <param name="roomStructId"></param>
        /// <returns></returns>
        private async Task<string[]> GetTargetIdsAsync(string roomStructId)
        {
            // Targets are the indoor machines in the same room plus the calling machines from its
            // parent structures; the two lists are concatenated without removing duplicates.
            var imIds = await Db.IndoorMachine.Where(item => item.RoomStructId == roomStructId).Select(item => item.Id).ToArrayAsync();
            var parentIds = await this.roomStructService.GetParentsMachineIdsAsync<CallingMachine>(new[] { roomStructId });
            return imIds.Concat(parentIds).ToArray();
        }
    }
}
