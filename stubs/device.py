#!/usr/bin/env python3
"""Stand-in serial device: plays one of the devices that RS232CommuicationProviders talks to.

Not the real firmware. It opens the far end of a socat pty pair and answers the protocols as the
code in RS232CommuicationProviders speaks them (see DEVICE.md in the project's shared notes),
computing each reply from the bytes it received and from its own state: positions it was sent,
robot type, focal-plane offset, temperatures, serial numbers, firmware version.

    python3 stubs/device.py KIND PATH

KIND is one of BRALANIA, ATCA, GPStage, Robot, BSQ (binary protocol) or BeamPeek (Ophir text
protocol); PATH is the pty end the device owns. It runs until killed.
"""
import os
import select
import struct
import sys
import time

LETTERS = {'BRALANIA': b'A', 'ATCA': b'B', 'GPStage': b'C', 'Robot': b'D', 'BSQ': b'E'}
ACK = b'O'
MOVE_SECONDS = 0.2
# an incomplete frame or line is dropped after this much silence (e.g. another kind's probe)
SILENCE_SECONDS = 0.05


class MotionDevice:
    """ATCA, GPStage, Robot and BSQ: framed commands [axis][opcode][args] with queries answered."""

    def __init__(self):
        self.version = 2.125
        self.positions = {}
        self.moving_until = {}
        self.robot_type = 1
        self.solenoid_up = False
        # per axis: length mm, microstep exponent, full steps per mm
        self.features = {1: (50, 4, 200), 2: (30, 1, 100), 3: (40, 2, 50)}

    def axes(self, axis):
        return [1, 2, 3] if axis == 0 else [axis]

    def move(self, axis, steps):
        for a in self.axes(axis):
            self.positions[a] = steps
            self.moving_until[a] = time.time() + MOVE_SECONDS

    def handle(self, command):
        axis, op, args = command[0], command[1], bytes(command[2:])
        value = None
        if op == 0xFE:
            value = struct.pack('<I', int(round(self.version * 1000)))
        elif op == 0x04:
            stopped = time.time() >= self.moving_until.get(axis, 0)
            value = struct.pack('<H', 1 if stopped else 0)
        elif op == 0x05:
            value = struct.pack('<H', self.robot_type)
        elif op == 0x06:
            value = struct.pack('<3H', *self.features.get(axis, (0, 1, 0)))
        elif op == 0x07:
            for a in self.axes(0):
                self.moving_until[a] = 0
        elif op == 0x09:
            self.robot_type = struct.unpack('<i', args[:4])[0]
        elif op == 0x0D:
            value = struct.pack('<I', self.positions.get(axis, 0))
        elif op == 0x14:
            self.move(axis, 0)
        elif op == 0x15:
            limit = struct.unpack('<i', args[:4])[0] if len(args) == 5 else struct.unpack('<d', args[:8])[0]
            self.move(axis, int(limit))
        elif op == 0x30:
            self.move(axis, struct.unpack('<I', args[:4])[0])
        elif op == 0x40:
            self.solenoid_up = axis == 1
        if value is None:
            return [ACK]
        reply = bytes([0, 6 + len(value), axis, op, 0, 0]) + value
        # the host reads the query reply in one read, so it goes in one write with the ack
        return [ACK + reply + bytes([sum(reply) % 256])]


class BralaniaDevice:
    """The acquisition board: framed [opcode][args] commands, data sent back as typed packets."""

    def __init__(self):
        self.version = 3.5
        self.gain = 0
        self.lines = 2
        self.percent_of_peaks = 0
        self.dilute = 0
        self.reference_mv = 1234
        self.speed_mm_s = 12.5
        self.points = 3

    @staticmethod
    def packet(tag, body):
        return bytes([tag]) + body + bytes([(tag + sum(body)) % 256])

    def single(self, tag, value):
        return [self.packet(tag, bytes([0]) + struct.pack('<HH', 1, 1) + value)]

    def records(self, tag, sensor, first_stamp, threshold):
        """One 12-byte record a packet: [x][numPoints][pointIdx][ts][mV][dir]."""
        return [self.packet(tag, bytes([sensor & 0xFF]) + struct.pack('<HHIHB', self.points, k, first_stamp + k,
                                                                       threshold + k, k % 2))
                for k in range(1, self.points + 1)]

    def handle(self, command):
        op, args = command[0], bytes(command[1:])
        packets = []
        if op == 0x04:
            self.gain = args[0]
        elif op == 0x05:
            self.lines = args[0]
        elif op == 0x0C:
            self.percent_of_peaks = args[0]
        elif op == 0x03:
            self.dilute = struct.unpack('<H', args[:2])[0]
        elif op == 0x01:
            # one time-stamp line a packet: [x][n][k] then 5 detectors (idx, ts, mV, speed) and direction
            for k in range(1, self.lines + 1):
                detectors = b''.join(struct.pack('<BIHI', d, 1000 * k + d, 100 * d + self.gain,
                                                 int(self.speed_mm_s * 100)) for d in range(1, 6))
                packets.append(self.packet(6, bytes([0]) + struct.pack('<HH', self.lines, k) + detectors
                                           + bytes([k % 2])))
        elif op == 0x00:
            packets = self.single(7, struct.pack('<I', int(round(self.speed_mm_s * 100))))
        elif op == 0x02:
            packets = self.single(2, struct.pack('<H', self.reference_mv))
        elif op == 0x08:
            packets = self.single(8, struct.pack('<I', int(round(self.version * 1000))))
        elif op in (0x09, 0x0A):
            sensor, threshold = struct.unpack('<hH', args[:4])
            packets = self.records(op, sensor, 0, threshold)
        elif op == 0x0B:
            sensor, trigger, threshold = struct.unpack('<hHH', args[:6])
            packets = self.records(op, sensor, trigger, threshold)
        return [ACK] + packets


class BeamPeekDevice:
    """The Ophir beam profiler: "$CMD\\r" in, "*...\\r" out."""

    def __init__(self):
        self.version = '1.07'
        self.serials = {'SN': '700123', 'SC': 'C-4411', 'SP': 'J-0815', 'SE': 'S-2044'}
        self.body_temp = 38.5
        self.cam_temp = 51.0
        self.focal_plane_offset = '0.250'
        self.x_offset = '-0.012'
        self.y_offset = '0.034'

    @staticmethod
    def state(temperature):
        return 'ok' if temperature < 45 else 'warning' if temperature < 55 else 'over'

    def answer(self, text):
        cmd, _, arg = text.partition(' ')
        if cmd == 'HP':
            return 'HP BeamPeek'
        if cmd == 'VE':
            return self.version
        if cmd in self.serials:
            return self.serials[cmd]
        if cmd == 'TB':
            return '%.1f' % self.body_temp
        if cmd == 'BI':
            return self.state(self.body_temp)
        if cmd == 'TC':
            return '%.1f' % self.cam_temp
        if cmd == 'CI':
            return self.state(self.cam_temp)
        if cmd == 'FO':
            return self.focal_plane_offset
        if cmd == 'SF':
            self.focal_plane_offset = arg
            return 'SF ' + arg
        if cmd == 'XO':
            return self.x_offset
        if cmd == 'YO':
            return self.y_offset
        return None

    def feed(self, buffer, write):
        while b'\r' in buffer:
            line, _, buffer = buffer.partition(b'\r')
            text = line.decode('ascii', 'replace')
            if '$' not in text:
                continue
            reply = self.answer(text[text.index('$') + 1:])
            write(b'?\r' if reply is None else ('*' + reply + '\r').encode('ascii'))
        return buffer


def feed_binary(device, letter, buffer, write):
    """Consumes whole probes and frames from the buffer; returns what is left."""
    while buffer:
        if buffer[0] == 0xFF:
            if len(buffer) < 2:
                break
            buffer = buffer[2:]
            write(b'\r' + letter)
            continue
        n = buffer[0]
        if len(buffer) < n + 2:
            break
        frame, buffer = buffer[:n + 2], buffer[n + 2:]
        command = frame[1:n + 1]
        if n == 0 or (n + sum(command)) % 256 != frame[n + 1]:
            write(b'?' + ACK)
            continue
        # data packets go one a write, apart, so the host reads each on its own
        for index, reply in enumerate(device.handle(command)):
            if index:
                time.sleep(0.1)
            write(reply)
    return buffer


def main():
    if len(sys.argv) != 3 or sys.argv[1] not in list(LETTERS) + ['BeamPeek']:
        sys.exit(__doc__)
    kind, path = sys.argv[1], sys.argv[2]
    fd = os.open(path, os.O_RDWR | os.O_NOCTTY)

    def write(data):
        os.write(fd, data)

    if kind == 'BeamPeek':
        device = BeamPeekDevice()
    elif kind == 'BRALANIA':
        device = BralaniaDevice()
    else:
        device = MotionDevice()
    buffer = b''
    while True:
        if buffer and not select.select([fd], [], [], SILENCE_SECONDS)[0]:
            buffer = b''
            continue
        data = os.read(fd, 4096)
        if not data:
            time.sleep(0.01)
            continue
        buffer += data
        if kind == 'BeamPeek':
            buffer = device.feed(buffer, write)
        else:
            buffer = feed_binary(device, LETTERS[kind], buffer, write)


if __name__ == '__main__':
    main()
