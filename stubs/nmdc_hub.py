#!/usr/bin/env python3
"""Stand-in NMDC hub for running and testing the QUARATRO client; not a hub for real use.

It listens on 127.0.0.1 and does a hub's work for the commands the client sends and handles:
lock and key, $Supports, $ValidateNick, passwords of registered nicks, $Hello/$LogedIn/$HubName,
$Version, $GetNickList ($NickList, $OpList and every $MyINFO), $MyINFO, main chat, $To:,
$ConnectToMe and $Quit. With --redirect host:port it is a hub that has moved and sends every user
who logs in $ForceMove.

    python3 stubs/nmdc_hub.py --port 4111 [--name NAME] [--users FILE] [--redirect host:port]

The users file has one registered nick a line: "nick password" or "nick password op".
"""
import argparse
import asyncio
import random

LOCK_CHARS = [c for c in range(33, 127) if c not in b'$|']


def lock_to_key(lock):
    """The standard NMDC key of a lock (bytes)."""
    key = [lock[0] ^ lock[-1] ^ lock[-2] ^ 5]
    key += [lock[i] ^ lock[i - 1] for i in range(1, len(lock))]
    out = bytearray()
    for v in key:
        v = ((v << 4) | (v >> 4)) & 0xFF
        if v in (0, 5, 36, 96, 124, 126):
            out += b'/%%DCN%03d%%/' % v
        else:
            out.append(v)
    return bytes(out)


class Hub:
    def __init__(self, name, users, redirect):
        self.name = name
        self.registered = users      # nick -> (password, op)
        self.redirect = redirect
        self.clients = {}            # nick -> Client, once logged in

    def broadcast(self, text):
        for client in list(self.clients.values()):
            client.send(text)

    def nick_list(self):
        nicks = ''.join(n + '$$' for n in self.clients)
        ops = ''.join(n + '$$' for n, c in self.clients.items() if c.op)
        return '$NickList %s|$OpList %s|' % (nicks, ops)


class Client:
    def __init__(self, hub, reader, writer):
        self.hub, self.reader, self.writer = hub, reader, writer
        self.lock = bytes(random.choice(LOCK_CHARS) for _ in range(random.randint(40, 60)))
        self.keyed = False
        self.nick = None
        self.wanted = None           # nick waiting for its password
        self.op = False
        self.myinfo = None
        self.closing = False

    def send(self, text):
        if not self.closing:
            self.writer.write(text.encode('latin-1'))

    def close(self):
        self.closing = True
        self.writer.close()

    async def run(self):
        self.send('$Lock %s Pk=standinhub|' % self.lock.decode('latin-1'))
        data = b''
        try:
            while not self.closing:
                chunk = await self.reader.read(4096)
                if not chunk:
                    break
                data += chunk
                while b'|' in data and not self.closing:
                    command, data = data.split(b'|', 1)
                    self.handle(command.decode('latin-1'))
                await self.writer.drain()
        except (ConnectionError, OSError):
            pass
        finally:
            self.leave()

    def leave(self):
        if self.nick and self.hub.clients.get(self.nick) is self:
            del self.hub.clients[self.nick]
            self.hub.broadcast('$Quit %s|' % self.nick)
        self.nick = None
        if not self.closing:
            self.close()

    def handle(self, command):
        name, _, rest = command.partition(' ')
        if name == '$Key':
            if rest.encode('latin-1') != lock_to_key(self.lock):
                self.close()
            else:
                self.keyed = True
        elif name == '$Supports':
            self.send('$Supports NoHello NoGetINFO|')
        elif not self.keyed:
            if name.startswith('$'):
                self.close()
        elif name == '$ValidateNick':
            self.validate(rest)
        elif name == '$MyPass' and self.wanted:
            password, op = self.hub.registered[self.wanted]
            if rest != password:
                self.send('$BadPass|')
                self.close()
            else:
                self.op = op
                self.login(self.wanted)
        elif self.nick is None:
            return
        elif name == '$GetNickList':
            self.send(self.hub.nick_list())
            for client in self.hub.clients.values():
                if client.myinfo:
                    self.send(client.myinfo + '|')
        elif name == '$MyINFO':
            if rest.startswith('$ALL %s ' % self.nick):
                self.myinfo = command
                self.hub.broadcast(command + '|')
        elif name == '$To:':
            target = rest.split(' ', 1)[0]
            if target in self.hub.clients and (' From: %s $' % self.nick) in command:
                self.hub.clients[target].send(command + '|')
        elif name == '$ConnectToMe':
            target = rest.split(' ', 1)[0]
            if target in self.hub.clients:
                self.hub.clients[target].send(command + '|')
        elif command.startswith('<%s> ' % self.nick):
            self.hub.broadcast(command + '|')

    def validate(self, nick):
        if not nick or ' ' in nick or '$' in nick or nick in self.hub.clients:
            self.send('$ValidateDenide %s|' % nick)
            self.close()
        elif nick in self.hub.registered:
            self.wanted = nick
            self.send('$GetPass|')
        else:
            self.login(nick)

    def login(self, nick):
        if nick in self.hub.clients:
            self.send('$ValidateDenide %s|' % nick)
            self.close()
            return
        self.wanted = None
        self.nick = nick
        self.hub.clients[nick] = self
        self.send('$Hello %s|' % nick)
        if self.op:
            self.send('$LogedIn %s|' % nick)
            self.hub.broadcast('$OpList %s$$|' % nick)
        self.send('$HubName %s|' % self.hub.name)
        if self.hub.redirect:
            self.send('$ForceMove %s|' % self.hub.redirect)


def read_users(path):
    users = {}
    if path:
        with open(path, encoding='latin-1') as f:
            for line in f:
                words = line.split()
                if len(words) >= 2:
                    users[words[0]] = (words[1], len(words) > 2 and words[2] == 'op')
    return users


async def main():
    parser = argparse.ArgumentParser(description='Stand-in NMDC hub for testing the QUARATRO client.')
    parser.add_argument('--port', type=int, required=True)
    parser.add_argument('--name', default='Stand-in hub')
    parser.add_argument('--users', help='registered nicks: "nick password [op]" a line')
    parser.add_argument('--redirect', help='host:port to send every user with $ForceMove')
    args = parser.parse_args()
    hub = Hub(args.name, read_users(args.users), args.redirect)

    async def accept(reader, writer):
        await Client(hub, reader, writer).run()

    server = await asyncio.start_server(accept, '127.0.0.1', args.port)
    print('NMDC hub on 127.0.0.1:%d' % args.port, flush=True)
    async with server:
        await server.serve_forever()


if __name__ == '__main__':
    asyncio.run(main())
