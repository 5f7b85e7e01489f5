-- Tables of Brimerel.Database.MySql (MariaDB). Load into an empty database.

-- avatar: index of the avatar (0..2). status: 0 offline, 1 online, 2 in a game.
-- unlocked_avatars: the unlocked avatars as ids (index + 1) joined by commas; a new user has the first.
CREATE TABLE users (
    id INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(64) NOT NULL,
    email VARCHAR(255) NOT NULL UNIQUE,
    avatar INT NOT NULL DEFAULT 0,
    status INT NOT NULL DEFAULT 0,
    unlocked_avatars VARCHAR(64) NOT NULL DEFAULT '1'
);

-- user_id asks friend_user_id.
CREATE TABLE friend_requests (
    id INT AUTO_INCREMENT PRIMARY KEY,
    user_id INT NOT NULL,
    friend_user_id INT NOT NULL,
    UNIQUE (user_id, friend_user_id)
);

-- One row for each direction of a friendship.
CREATE TABLE friends (
    user_id INT NOT NULL,
    friend_user_id INT NOT NULL,
    PRIMARY KEY (user_id, friend_user_id)
);

CREATE TABLE single_player_log (
    id INT AUTO_INCREMENT PRIMARY KEY,
    level VARCHAR(128) NOT NULL,
    stars INT NOT NULL,
    version VARCHAR(32) NOT NULL,
    run_time VARCHAR(16) NOT NULL,
    seconds DOUBLE NOT NULL,
    real_seconds FLOAT NOT NULL,
    kills INT NOT NULL,
    deaths INT NOT NULL,
    win TINYINT NOT NULL
);
