-- The account and remote-save store. Loaded by scripts/start-db.sh; safe to load again.
CREATE TABLE IF NOT EXISTS application_users (
    id            SERIAL PRIMARY KEY,
    username      TEXT NOT NULL,
    password      TEXT NOT NULL,
    email         TEXT,
    first_name    TEXT,
    last_name     TEXT,
    phone_number  TEXT,
    address1      TEXT,
    address2      TEXT,
    city          TEXT,
    state         TEXT,
    zip           TEXT,
    creation_date TIMESTAMP NOT NULL,
    is_active     BOOLEAN NOT NULL
);

CREATE TABLE IF NOT EXISTS saved_games (
    id        SERIAL PRIMARY KEY,
    game_id   INTEGER NOT NULL,
    user_id   INTEGER NOT NULL REFERENCES application_users (id),
    save_time TIMESTAMP NOT NULL,
    game_data TEXT NOT NULL
);

-- Passwords are kept as bcrypt hashes; a password stored in plain text before that is hashed once.
CREATE EXTENSION IF NOT EXISTS pgcrypto;
UPDATE application_users SET password = crypt(password, gen_salt('bf')) WHERE password NOT LIKE '$2a$%';
