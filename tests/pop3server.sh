#!/usr/bin/env bash
# Starts Debian's dovecot-pop3d on 127.0.0.1:1110 with one mailbox, user "rcv", password "rcvpass".
# A mail is delivered by writing its raw text into the Maildir/new folder printed at the end.
# Usage: tests/pop3server.sh [stop]     (folder: $POP3_DIR, default /tmp/kansokumail-pop3)
set -euo pipefail
DIR=${POP3_DIR:-/tmp/kansokumail-pop3}
if [ -f "$DIR/dovecot.conf" ]; then dovecot -c "$DIR/dovecot.conf" stop 2>/dev/null || true; sleep 1; fi
[ "${1:-}" = stop ] && exit 0
rm -rf "$DIR"
mkdir -p "$DIR/run" "$DIR/mail/rcv/Maildir/new" "$DIR/mail/rcv/Maildir/cur" "$DIR/mail/rcv/Maildir/tmp"
chmod 755 "$DIR" "$DIR/run"
echo 'rcv:{PLAIN}rcvpass' > "$DIR/users"
cat > "$DIR/dovecot.conf" <<CONF
protocols = pop3
listen = 127.0.0.1
base_dir = $DIR/run
state_dir = $DIR/run
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain
log_path = $DIR/dovecot.log
default_internal_user = dovecot
default_login_user = dovenull
service pop3-login {
  inet_listener pop3 {
    port = 1110
  }
}
passdb {
  driver = passwd-file
  args = scheme=PLAIN username_format=%u $DIR/users
}
userdb {
  driver = static
  args = uid=mail gid=mail home=$DIR/mail/%u mail=maildir:$DIR/mail/%u/Maildir
}
pop3_uidl_format = %08Xu%08Xv
first_valid_uid = 0
CONF
chown -R mail:mail "$DIR/mail"
dovecot -c "$DIR/dovecot.conf"
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/1110) 2>/dev/null && break; sleep 0.2; done
echo "POP3 on 127.0.0.1:1110, user rcv / rcvpass, Maildir: $DIR/mail/rcv/Maildir/new"
